/*
 * Runs a WebSocket server and turns client messages into rendered images. Messages from socket
 * threads are parsed into UpdateRequests, recorded as their user's newest request and queued.
 * Update, on the main thread, takes at most one request per frame and applies it to the color,
 * environment and camera managers. If that request is still the user's newest and has a valid
 * size, it renders the camera to a JPG and sends it Base64-encoded to the sender. m_HolderRequests
 * links the two threads, so outdated requests skip the render.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json;
using UnityEngine;
using WebSocketSharp;
using WebSocketSharp.Server;
using Models;
using System.Collections.Concurrent;
using Managers;

public class WSSMonoBehaviour : MonoBehaviour
{
    [SerializeField]
    private OrbitCameraManager m_OrbitCameraManager;
    [SerializeField]
    private ColorManager m_ColorManager;
    [SerializeField]
    private EnvManager m_EnvManager;
    /// <summary>
    /// Maps each request type to the managers it reaches. RequestActions compares GetType()
    /// exactly, so a subclass of UpdateRequest would reach none.
    /// </summary>
    private Dictionary<Type, List<IManager>> m_Managers = new Dictionary<Type, List<IManager>>();

    /// <summary>
    /// Maps a user id to the id of that user's newest queued request; socket threads write it and
    /// the main thread reads and clears it.
    /// </summary>
    private ConcurrentDictionary<string, string> m_HolderRequests = new ConcurrentDictionary<string, string>();
    /// <summary>
    /// Hands requests from socket threads to the main thread; it is created with no capacity limit.
    /// </summary>
    private BlockingCollection<Request> m_Requests = new BlockingCollection<Request>();


    private WebSocketServer m_WebSocketServer;

    public Camera mainCamera;

    /// <summary>
    /// Caches render targets keyed by width. At most one entry exists, since any size change
    /// destroys them all and makes a new one.
    /// </summary>
    Dictionary<int, RenderTexture> m_RenderTextures = new Dictionary<int, RenderTexture>();
    Dictionary<int, Texture2D> m_Textures2D = new Dictionary<int, Texture2D>();

    void Start()
    {
        InitManagers();
        InitWebSocketServer();
    }

    void InitManagers()
    {
        var l_ManagersForRequest = new List<IManager>();

        // List order is the order managers apply a request: color, then environment, then camera.
        l_ManagersForRequest.Add(m_ColorManager);
        l_ManagersForRequest.Add(m_EnvManager);
        l_ManagersForRequest.Add(m_OrbitCameraManager);
        m_Managers.Add(typeof(UpdateRequest), l_ManagersForRequest);
    }

    void InitWebSocketServer()
    {


        Logger.Debug("Starting Websocket server on port 4649");
        // Clients connect on port 4649 at the /WSS path.
        m_WebSocketServer = new WebSocketServer(4649);
        WSS.OnMessageReceived += MessageReceived;
        m_WebSocketServer.AddWebSocketService<WSS>("/WSS", () => new WSS());

        m_WebSocketServer.Start();

    }

    /// <summary>
    /// Only "UPDATE" is queued, and other types return silently. The JSON is parsed a second time
    /// as UpdateRequest to get its extra fields. The server-side fields are then overwritten, so
    /// client values for them never count.
    /// </summary>
    private void HandleRequestsTypes(Request p_Request, string p_UserId, string p_Data, Answer p_Answer)
    {
        Request l_RequestToQueue = null;

        if(p_Request.Type == "UPDATE")
        {
            l_RequestToQueue = JsonConvert.DeserializeObject<UpdateRequest>(p_Data);
            l_RequestToQueue.RequestId = UniqueIdGenerator.GenerateId("UpdateRequest");
            l_RequestToQueue.Answer = p_Answer;
            l_RequestToQueue.UserId = p_UserId;
            l_RequestToQueue.Ready = false;
            l_RequestToQueue.IsSkipped = false;
        }

        if (l_RequestToQueue == null)
        {
            return;
        }

        // The newest id is recorded before queuing, so the main thread never takes this request
        // before it is known as the user's latest.
        m_HolderRequests.AddOrUpdate(p_UserId, l_RequestToQueue.RequestId, (p_Key, p_OldValue) =>
        {
            return l_RequestToQueue.RequestId;
        });
        // Waits at most 100 ms for space; when adding fails the request is dropped.
        if(m_Requests.TryAdd(l_RequestToQueue,TimeSpan.FromMilliseconds(100)))
        {
            Logger.Debug("Request successfully added to queue");
        }

    }

    private void MessageReceived(string p_UserId, string p_Data, Answer p_Answer)
    {
        Logger.Debug("MESSAGE RECEIVED THREAD ID :" + Thread.CurrentThread.ManagedThreadId);
        // Text that is not valid JSON makes DeserializeObject throw here, before anything is
        // queued.
        Request l_Request = JsonConvert.DeserializeObject<Request>(p_Data);

        HandleRequestsTypes(l_Request, p_UserId, p_Data, p_Answer);
    }



    /// <summary>
    /// Returns the cached target when both dimensions match. Otherwise it releases and destroys
    /// every cached one and creates an ARGB32 target with a 24-bit depth buffer. For example,
    /// 640x480 followed by 640x360 matches the width but not the height, so a new target is made.
    /// </summary>
    RenderTexture GetRenderTexture(int width, int height)
    {
        RenderTexture l_RenderTexture = null;
        if (!m_RenderTextures.TryGetValue(width, out l_RenderTexture) || l_RenderTexture.height != height)
        {
            foreach (var l_Cached in m_RenderTextures.Values)
            {
                l_Cached.Release();
                Destroy(l_Cached);
            }
            m_RenderTextures.Clear();
            l_RenderTexture = new RenderTexture(width, height, 24, RenderTextureFormat.ARGB32);
            m_RenderTextures[width] = l_RenderTexture;
        }
        return l_RenderTexture;
    }

    /// <summary>
    /// Uses the same cache scheme for the RGB24 CPU texture, without mipmaps, that ReadPixels
    /// fills.
    /// </summary>
    Texture2D GetTexture2D(int width, int height)
    {
        Texture2D l_Texture2D = null;
        if (!m_Textures2D.TryGetValue(width, out l_Texture2D) || l_Texture2D.height != height)
        {
            foreach (var l_Cached in m_Textures2D.Values)
            {
                Destroy(l_Cached);
            }
            m_Textures2D.Clear();
            l_Texture2D = new Texture2D(width, height, TextureFormat.RGB24, false);
            m_Textures2D[width] = l_Texture2D;
        }
        return l_Texture2D;
    }


    private static bool IsValidImageSize(int width, int height)
    {
        // Rejects zero, negative and over-limit sizes before any texture is created.
        int l_MaxSize = SystemInfo.maxTextureSize;
        return width > 0 && height > 0 && width <= l_MaxSize && height <= l_MaxSize;
    }

    /// <summary>
    /// This must run on the main thread, like Unity's rendering calls. The camera draws into the
    /// off-screen target, which is made active so ReadPixels copies it into the CPU texture. JPG
    /// quality 100 is the highest setting.
    /// </summary>
    void RenderToTexture(int width, int height, Answer p_Answer)
    {
        Logger.Debug("RENDER TEXTURE THREAD ID :" + Thread.CurrentThread.ManagedThreadId);
        var currentRenderTexture = GetRenderTexture(width, height);
        mainCamera.targetTexture = currentRenderTexture;
        mainCamera.Render();

        RenderTexture.active = currentRenderTexture;

        var currentTexture = GetTexture2D(width, height);
        currentTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0);

        p_Answer.Image = currentTexture.EncodeToJPG(100);


        // Returns the camera to screen rendering.
        mainCamera.targetTexture = null;
        RenderTexture.active = null; // added to avoid errors 
    }


    private void Update()
    {
        UseRequest();
    }


    private void UseRequest()
    {
        Request l_Request;
        // This is called once per frame, so when the queue is empty TryTake can hold that frame
        // for up to 100 ms.
        if (m_Requests.TryTake(out l_Request, TimeSpan.FromMilliseconds(100)))
        {
            if (l_Request.Type == "UPDATE")
            {
                string l_OutRequestId;
                // Removing this pair leaves the entry alone once it holds a newer request's id.
                var l_OwnEntry = new KeyValuePair<string, string>(l_Request.UserId, l_Request.RequestId);
                var l_UpdateRequest = l_Request as UpdateRequest;

                // The actions run before the staleness check, so even a skipped request still
                // changes the material, skybox and camera.
                RequestActions(l_Request);

                // If the entry is missing, l_OutRequestId stays null and the request counts as
                // stale.
                m_HolderRequests.TryGetValue(l_Request.UserId, out l_OutRequestId);

                // For example, if a user sends A and then B before A is taken, the entry holds B's
                // id, so A is skipped and only B is rendered.
                if (l_Request.RequestId != l_OutRequestId)
                {
                    l_Request.IsSkipped = true;
                    return;
                }

                if (!IsValidImageSize(l_UpdateRequest.Width, l_UpdateRequest.Height))
                {
                    l_Request.IsSkipped = true;
                    // The entry is cleared while it still holds this request, so the user's next
                    // request is not compared against this one.
                    ((ICollection<KeyValuePair<string, string>>)m_HolderRequests).Remove(l_OwnEntry);
                    return;
                }


                RenderToTexture(l_UpdateRequest.Width, l_UpdateRequest.Height, l_UpdateRequest.Answer);
                l_UpdateRequest.Ready = true;

                // Sending does not block the frame, and the completion callback does nothing.
                l_UpdateRequest.Answer.Wss.SendAsync(Convert.ToBase64String(l_UpdateRequest.Answer.Image));


                // Rendering is done; an entry that a newer request already holds stays.
                ((ICollection<KeyValuePair<string, string>>)m_HolderRequests).Remove(l_OwnEntry);
            }
        }
    }

    /// <summary>
    /// Dispatches on the exact runtime type, running every manager listed for that type in list
    /// order.
    /// </summary>
    void RequestActions(Request p_Request)
    {
        foreach (var l_Entry in m_Managers)
        {
            if (l_Entry.Key == p_Request.GetType())
            {
                foreach (var l_Manager in l_Entry.Value)
                {
                    l_Manager.ConsumeUpdateRequest(p_Request as UpdateRequest);
                }
            }
        }
    }

    void OnDestroy()
    {
        // The event is static, so a destroyed component would otherwise stay subscribed.
        WSS.OnMessageReceived -= MessageReceived;
        m_WebSocketServer.Stop();
    }

}
