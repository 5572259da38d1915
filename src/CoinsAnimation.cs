/*
 * Keeps a pool of 25 coin copies built at Start, so StartAnimation needs Start to have run.
 * StartAnimation raises the time scale to 2.5, drops every coin at position_1 with a random
 * per-step drift and spin, and starts a coroutine. The coroutine drifts them for 80 fixed steps,
 * spins them in place for 50, re-aims them at position_2 and moves them 80 more steps. It then
 * hides them all and sets the time scale back to 1.
 */
using UnityEngine;

public class CoinsAnimation : MonoBehaviour
{
    public static CoinsAnimation instance = null;

    public GameObject coinObject;
    private GameObject[] coinsPool;
    private Vector3[] coinsMovements;
    private Vector3[] coinsRotations;

    public Transform position_1;
    public Transform position_2;

    private int numCoins = 25;
    public float flyDistance = 0.02f;

    void Awake()
	{
        if (instance == null)
        {
            instance = this;
        }
    }

    void Start()
    {
        CreateCoins();
    }

    private void CreateCoins()
    {
        Debug.Log("CreateCoins()");

        coinsPool = new GameObject[numCoins];

        for (int i = 0; i < numCoins; i++)
        {
            GameObject newCoin = Instantiate(coinObject, this.transform);
            coinsPool[i] = newCoin;               

            newCoin.SetActive(false);
        }
    }

    public void StartAnimation()
    {
        Debug.Log("Coins StartAnimation()" + numCoins);
        GameController.instance.SetTimeScale(2.5f);

        coinsMovements = new Vector3[numCoins];
        coinsRotations = new Vector3[numCoins];

        // With flyDistance 0.02, x is drawn from -0.017..0.017 and y from 0.036..0.072. maxHeight
        // is added to both y bounds, so every coin starts by rising.
        float maxWidth = 0.85f * flyDistance;
        float maxHeight = 0.05f;
        float minWidth = -0.85f * flyDistance;
        float minHeight = -0.7f * flyDistance + maxHeight;
        float maxHeight_2 = 1.1f * flyDistance + maxHeight;

        Vector3 tempMove = new Vector3();

        for (int i = 0; i < numCoins; i++)
		{
            coinsPool[i].transform.position = position_1.position;
            coinsPool[i].SetActive(true);

            float height = UnityEngine.Random.Range(minHeight, maxHeight_2);
            float width = UnityEngine.Random.Range(minWidth, maxWidth);
            
            tempMove.x = width;
            tempMove.y = height;
            // Each drawn value becomes a per-step move of 1/202 of it. z stays 0. An x of 0.017
            // moves about 0.000084 per step, or about 0.0067 over the 80 steps.
            tempMove /= 202;            
            coinsMovements[i] = tempMove;

            // These are degrees per fixed step on each axis. They are reused in all three phases.
            coinsRotations[i] = new Vector3(UnityEngine.Random.Range(0f, 2f), UnityEngine.Random.Range(0f, 2f), UnityEngine.Random.Range(0f, 2f));
        }

        StartCoroutine(MoveCoinsWait());
    }

    /// <summary>
    /// Every phase advances once per WaitForFixedUpdate, so its length tracks physics steps, which
    /// the 2.5 time scale speeds up in real time.
    /// </summary>
    System.Collections.IEnumerator MoveCoinsWait()
    {
        int moveIterations = 80;

        while (moveIterations > 0)
        {
            moveIterations--;

            for (int i = 0; i < numCoins; i++)
            {
                coinsPool[i].transform.localPosition = coinsPool[i].transform.localPosition + coinsMovements[i];
                coinsPool[i].transform.Rotate(coinsRotations[i]);
            }

            yield return new WaitForFixedUpdate();
        }

        // This must run after the first phase, because it aims from each coin's current local
        // position.
        StartMovement_2();

        int rotateIterations = 50;
		while (rotateIterations > 0)
        {
            for (int i = 0; i < numCoins; i++)
            {
                coinsPool[i].transform.Rotate(coinsRotations[i]);
            }

            yield return new WaitForFixedUpdate();
            rotateIterations--;
        }

        moveIterations = 80;
        while (moveIterations > 0)
        {
            moveIterations--;

            for (int i = 0; i < numCoins; i++)
            {
                coinsPool[i].transform.localPosition = coinsPool[i].transform.localPosition + coinsMovements[i];
				coinsPool[i].transform.Rotate(coinsRotations[i]);
            }

            yield return new WaitForFixedUpdate();
        }

        for (int i = 0; i < numCoins; i++)
        {
            coinsPool[i].SetActive(false);
        }

        GameController.instance.SetTimeScale(1f);
    }

    private void StartMovement_2()
    {
        for (int i = 0; i < numCoins; i++)
        {
            // Each step takes 1/50 of the gap to position_2's local position. Over the 80 steps
            // that follow, a coin covers 80/50 = 1.6 times that gap along the line.
            Vector3 tempVector = coinsPool[i].transform.localPosition - position_2.localPosition;

            tempVector /= 50;
            coinsMovements[i] = - tempVector;
        }
    }
}
