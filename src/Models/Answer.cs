/*
 * Holds one request's reply: the WSS session the message arrived on, and the JPG bytes rendered
 * for it. WSSMonoBehaviour later sends these bytes back as Base64 text.
 */
using UnityEngine;

using WebSocketSharp;
using System;

namespace Models
{
    [Serializable]
    public class Answer
    {
        private byte[] m_Image;
        private WSS m_WSS;
        public byte[] Image
        {
            get
            {
                return m_Image;
            }
            set
            {
                m_Image = value;
            }
        }

        public WSS Wss
        {
            get
            {
                return m_WSS;
            }
            set
            {
                m_WSS = value;
            }
        }
    }
}
