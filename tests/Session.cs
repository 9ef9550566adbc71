using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using Host;
using Newtonsoft.Json;
using WebSocketSharp;
using Xunit;

// Every session serves port 4649, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The start's scene, started, with one websocket client on it; its frames run while a test waits
/// for a reply, as the program runs them.
/// </summary>
public sealed class Session : IDisposable
{
    public const string Address = "ws://localhost:4649/WSS";
    public readonly Scene Scene = Scene.Load();
    public readonly WebSocket Client = new WebSocket(Address);
    private readonly BlockingCollection<string> m_Replies = new BlockingCollection<string>();

    public Session()
    {
        Scene.Start();
        Client.OnMessage += (p_Sender, p_Args) => m_Replies.Add(p_Args.Data);
        Client.Connect();
    }

    public void Send(int width = 64, int height = 48, string color = "0", string environment = "0",
        float yaw = 0, float pitch = 0, float distance = 2, float fov = 60, string type = "UPDATE")
    {
        Client.Send(JsonConvert.SerializeObject(new { type, color, environment, width, height, yaw, pitch, distance, FOV = fov }));
    }

    /// <summary>
    /// Runs frames until a reply comes or the time is up; null when none came.
    /// </summary>
    public string Reply(double p_Seconds = 5)
    {
        var l_Watch = Stopwatch.StartNew();
        string l_Reply;
        do
        {
            Scene.Update();
            if (m_Replies.TryTake(out l_Reply))
            {
                return l_Reply;
            }
        } while (l_Watch.Elapsed.TotalSeconds < p_Seconds);
        return null;
    }

    /// <summary>
    /// Width and height from the SOF0 header of a base64 JPEG.
    /// </summary>
    public static Tuple<int, int> JpegSize(string p_Base64)
    {
        var l_Bytes = Convert.FromBase64String(p_Base64);
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { l_Bytes[0], l_Bytes[1] });
        var l_At = 2;
        while (l_Bytes[l_At + 1] != 0xC0)
        {
            l_At += 2 + (l_Bytes[l_At + 2] << 8 | l_Bytes[l_At + 3]);
        }
        return Tuple.Create(l_Bytes[l_At + 7] << 8 | l_Bytes[l_At + 8], l_Bytes[l_At + 5] << 8 | l_Bytes[l_At + 6]);
    }

    public void Dispose()
    {
        Client.Close();
        Scene.Destroy();
    }
}
