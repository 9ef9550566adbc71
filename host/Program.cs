using System;

namespace Host
{
    /// <summary>
    /// The start: loads the scene and runs its frames until Ctrl+C, then destroys it.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var l_Scene = Scene.Load();
            l_Scene.Start();
            var l_Running = true;
            Console.CancelKeyPress += (p_Sender, p_Args) =>
            {
                p_Args.Cancel = true;
                l_Running = false;
            };
            Console.WriteLine("Serving ws://localhost:4649/WSS; Ctrl+C stops.");
            while (l_Running)
            {
                // WSSMonoBehaviour's Update waits up to 100 ms for a request.
                l_Scene.Update();
            }
            l_Scene.Destroy();
        }
    }
}
