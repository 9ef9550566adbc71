/*
 * Sets the target renderer's material to the entry of m_Materials at the index parsed from the
 * request's Color string. Indices outside the list are ignored, and non-numeric text makes
 * int.Parse throw.
 */
using System.Collections.Generic;
using UnityEngine;
using Managers;
using Models;
using WebSocketSharp;
using Newtonsoft.Json;

public class ColorManager : MonoBehaviour, IManager
{
    [SerializeField]
    private Renderer m_TargetRenderer;
    [SerializeField]
    private List<Material> m_Materials;

    void Start()
     {
        
     }

    public void ConsumeUpdateRequest(UpdateRequest p_Request)
    {
        var colorId = int.Parse(p_Request.Color);
        if(colorId >= 0 && m_Materials.Count > 0 && m_Materials.Count > colorId)
        {
            m_TargetRenderer.material = m_Materials[colorId];
        }

    }
}
