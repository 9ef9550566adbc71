/*
 * Builds a three-object scene by hand and drives it frame by frame. Load creates the model, the
 * camera and the server object, wires each script to the others and to placeholder materials, and
 * returns the scene unstarted. Start, Update and OnDestroy are then broadcast to the objects in
 * the order they were added, so for each message the model's components run first, then the
 * camera's, then the server's scripts.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Does Unity's part for the scripts: loads the scene in code, filling the serialized fields as
    /// scene loading does, and sends the objects Start, Update each frame, and OnDestroy.
    /// </summary>
    public class Scene
    {
        public readonly List<GameObject> Objects = new List<GameObject>();
        public Camera Camera;
        public Renderer Model;
        public List<Material> Materials;
        public List<Material> Skyboxes;

        public static Scene Load()
        {
            var l_Scene = new Scene();

            var l_Model = l_Scene.Add("Model");
            l_Scene.Model = l_Model.AddComponent<Renderer>();
            l_Scene.Materials = Placeholders(new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1));
            // The model starts on the first material of the same list that is handed to
            // ColorManager below.
            l_Scene.Model.material = l_Scene.Materials[0];

            var l_Camera = l_Scene.Add("Main Camera");
            // Two units back along z from the model, which stays at the origin.
            l_Camera.transform.position = new Vector3(0, 0, -2);
            l_Scene.Camera = l_Camera.AddComponent<Camera>();
            var l_Orbit = l_Camera.AddComponent<OrbitCameraManager>();
            l_Orbit.m_Target = l_Model.transform;

            var l_Server = l_Scene.Add("Render Server");
            var l_Colors = l_Server.AddComponent<ColorManager>();
            Fill(l_Colors, "m_TargetRenderer", l_Scene.Model);
            Fill(l_Colors, "m_Materials", l_Scene.Materials);
            var l_Environments = l_Server.AddComponent<EnvManager>();
            l_Scene.Skyboxes = Placeholders(new Color(0.5f, 0.7f, 1), new Color(0.2f, 0.2f, 0.2f));
            RenderSettings.skybox = l_Scene.Skyboxes[0];
            Fill(l_Environments, "m_Materials", l_Scene.Skyboxes);
            var l_Wss = l_Server.AddComponent<WSSMonoBehaviour>();
            l_Wss.mainCamera = l_Scene.Camera;
            Fill(l_Wss, "m_OrbitCameraManager", l_Orbit);
            Fill(l_Wss, "m_ColorManager", l_Colors);
            Fill(l_Wss, "m_EnvManager", l_Environments);
            return l_Scene;
        }

        public void Start()
        {
            Send("Start");
        }

        public void Update()
        {
            Send("Update");
        }

        /// <summary>
        /// Unloads the scene: OnDestroy, then every object is destroyed.
        /// </summary>
        public void Destroy()
        {
            Send("OnDestroy");
            // This only flags each object. The model's Renderer stays in the static renderer list,
            // but Camera.Render skips it once its object is flagged, so a later scene's frames
            // leave it out.
            Objects.ForEach(Object.Destroy);
        }

        private void Send(string p_Message)
        {
            // A handler that throws is logged by SendMessage, and the remaining objects still get
            // the message.
            Objects.ForEach(p_Object => p_Object.SendMessage(p_Message));
        }

        private GameObject Add(string p_Name)
        {
            var l_Object = new GameObject(p_Name);
            Objects.Add(l_Object);
            return l_Object;
        }

        private static void Fill(Component p_Component, string p_Field, object p_Value)
        {
            // Looks up a non-public instance field on the component's concrete type; a name that
            // matches none makes GetField return null, and the load throws.
            p_Component.GetType().GetField(p_Field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(p_Component, p_Value);
        }

        /// <summary>
        /// Plain-colour materials in place of the scene's art.
        /// </summary>
        private static List<Material> Placeholders(params Color[] p_Colors)
        {
            var l_Materials = new List<Material>();
            foreach (var l_Color in p_Colors)
            {
                // One material per colour, in argument order, so an index picks the colour at that
                // position; for example, Materials[2] is pure blue.
                l_Materials.Add(new Material { color = l_Color });
            }
            return l_Materials;
        }
    }
}
