/*
 * Sets the scene skybox to the material at the index parsed from the request's Environment string.
 * Indices outside m_Materials leave the skybox unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using Managers;
using Models;
using WebSocketSharp;
using Newtonsoft.Json;

public class EnvManager : MonoBehaviour, IManager
{
    [SerializeField]
    private List<Material> m_Materials;
    public void ConsumeUpdateRequest(UpdateRequest p_Request)
    {
        var envId = int.Parse(p_Request.Environment);
        if(envId >= 0 && m_Materials.Count > 0 && m_Materials.Count > envId)
        {
            RenderSettings.skybox = m_Materials[envId];
        }
    }
}
