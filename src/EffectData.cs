/*
 * Serializable settings for one effect: a prefab, a time in seconds, its position, rotation and
 * scale, a sorting layer and order, and editor foldout states.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[System.Serializable]
public class EffectData
{
    public bool m_bFoldoutOpen = true;
    public float m_fTimeSec = 0.0f;
    public GameObject m_goEffect = null;
    public bool m_bTransformFoldout = true;
    public Vector3 m_goPos = new Vector3(0.0f, 0.0f, 0.0f);
    public Vector3 m_goRotation = new Vector3(0.0f, 0.0f, 0.0f);
    public Vector3 m_goScale = new Vector3(1.0f, 1.0f, 1.0f);
    public bool m_bSortingFoldout = true;
    public int m_SortingLayerID = 0;
    public int m_SortingOrder = 0;
}
