/*
 * Each instance serves one WebSocket session. Each incoming text is raised on the static
 * OnMessageReceived event together with the session id and a new Answer bound to this session.
 * SendAsync replies on that same session.
 */
using WebSocketSharp;
using WebSocketSharp.Server;
using System;
using Models;

public class WSS : WebSocketBehavior
{
    private DateTime m_StartTime= DateTime.Now;
    public delegate void MessageReceived(string p_UserId, string p_Data, Answer p_Context);
    public static event MessageReceived OnMessageReceived;

    protected override void OnMessage(MessageEventArgs e)
    {

        var l_Context = new Answer()
        {
            Wss = this,
        };

        if(OnMessageReceived != null)
        {
            OnMessageReceived.Invoke(ID, e.Data, l_Context);
        }

    }
    public void SendAsync(string p_B64image)
    {
        base.SendAsync(p_B64image, OnSend);
    }
    protected void OnSend(bool p_Sent)
    {
    }

}
