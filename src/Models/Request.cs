/*
 * Holds the client messages as read by Json.NET. Request carries the "type" key that routes a
 * message, plus bookkeeping that the server fills in after parsing: id, sender, reply context and
 * status flags. UpdateRequest adds the material, skybox, camera and image-size values of an UPDATE
 * message, and each manager reads its own part.
 */
using System;
using System.Collections.Concurrent;
using Newtonsoft.Json;

namespace Models
{
    [Serializable]
    public class Request
    {
        #region Public attributes

        /// <summary>
        /// Define a request key store for our lookup
        /// </summary>
        private string m_RequestId;
        /// <summary>
        /// This is the WebSocket session id of the sender, and also the key under which that user's
        /// newest request id is held.
        /// </summary>
        private string m_UserId;
        /// <summary>
        /// Set to true once the image has been rendered into Answer.
        /// </summary>
        private bool m_Ready;
        /// <summary>
        /// Set when the request is not rendered, either because a newer one from the same user was
        /// queued or because its size is invalid.
        /// </summary>
        private bool m_IsSkipped;

        /// <summary>
        /// define message request
        /// </summary>
        private string m_Type;
        /// <summary>
        /// The reply context, holding the session to answer and the rendered image.
        /// </summary>
        private Answer m_Answer;

        public string RequestId
        {
            get
            {
                return m_RequestId;
            }
            set
            {
                m_RequestId = value;
            }

        }

        public string UserId
        {
            get
            {
                return m_UserId;
            }

            set
            {
                m_UserId = value;
            }
        }

        public bool Ready
        {
            get
            {
                return m_Ready;
            }
            set
            {
                m_Ready = value;
            }
        }

        public bool IsSkipped
        {
            get
            {
                return m_IsSkipped;
            }
            set
            {
                m_IsSkipped = value;
            }
        }

        public Answer Answer
        {
            get
            {
                return m_Answer;
            }
            set
            {
                m_Answer = value;
            }
        }

        #endregion

        /// <summary>
        /// Only "UPDATE" is handled; any other value means the message is never queued.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string Type
        {
            get
            {
                return m_Type;
            }
            set
            {
                m_Type = value;
            }
        }
    }
    [Serializable]
    public class UpdateRequest : Request
    {
        /// <summary>
        /// This is a material index held as text; ColorManager parses it with int.Parse, so it must
        /// be a whole number.
        /// </summary>
        private string m_Color;
        /// <summary>
        /// This is a skybox index held as text, parsed the same way by EnvManager.
        /// </summary>
        private string m_Environment;
        /// <summary>
        /// Width and height are in pixels, and each must lie between 1 and
        /// SystemInfo.maxTextureSize, otherwise nothing is rendered.
        /// </summary>
        private int m_Width;
        private int m_Height;
        /// <summary>
        /// Yaw and pitch are orbit angles in degrees, used as Euler Y and X rotations by
        /// OrbitCameraManager.
        /// </summary>
        private float m_Yaw;
        private float m_Pitch;
        /// <summary>
        /// This is the radius of the orbit around the camera target.
        /// </summary>
        private float m_Distance;
        /// <summary>
        /// This is the vertical field of view in degrees given to the camera.
        /// </summary>
        private float m_FOV;

        [JsonProperty(PropertyName = "color")]
        public string Color
        {
            get
            {
                return m_Color;
            }
            set
            {
                m_Color = value;
            }
        }

        [JsonProperty(PropertyName = "environment")]
        public string Environment
        {
            get
            {
                return m_Environment;
            }
            set
            {
                m_Environment = value;
            }
        }

        [JsonProperty(PropertyName = "width")]
        public int Width
        {
            get
            {
                return m_Width;
            }
            set
            {
                m_Width = value;
            }
        }

        [JsonProperty(PropertyName = "height")]
        public int Height
        {
            get
            {
                return m_Height;
            }
            set
            {
                m_Height = value;
            }
        }

        [JsonProperty(PropertyName = "yaw")]
        public float Yaw
        {
            get
            {
                return m_Yaw;
            }
            set
            {
                m_Yaw = value;
            }
        }

        [JsonProperty(PropertyName = "pitch")]
        public float Pitch
        {
            get
            {
                return m_Pitch;
            }
            set
            {
                m_Pitch = value;
            }
        }

        [JsonProperty(PropertyName = "distance")]
        public float Distance
        {
            get
            {
                return m_Distance;
            }
            set
            {
                m_Distance = value;
            }
        }

        /// <summary>
        /// Unlike the other keys, the JSON key here is upper-case "FOV".
        /// </summary>
        [JsonProperty(PropertyName = "FOV")]
        public float Fov
        {
            get
            {
                return m_FOV;
            }
            set
            {
                m_FOV = value;
            }
        }



    }
}
