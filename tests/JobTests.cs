/*
 * Drives the scene end to end over its websocket. Each test opens a Session, sends JSON requests
 * and calls Reply, which runs frames until an answer comes or time runs out, returning null for
 * silence. The checks cover the server's lifetime, the size and routing of JPEG replies, choosing
 * material and skybox by index, camera placement, dropping an older queued request, and ignoring
 * bad or foreign requests.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using WebSocketSharp;
using Xunit;

public class JobTests
{
    [Fact]
    public void StartServesTheAddressAndOnDestroyFreesThePort()
    {
        using (var l_Session = new Session())
        {
            Assert.Equal(WebSocketState.Open, l_Session.Client.ReadyState);
        }
        // Dispose has run OnDestroy, so connecting again to the same address must not reach Open.
        var l_Late = new WebSocket(Session.Address);
        l_Late.Connect();
        Assert.NotEqual(WebSocketState.Open, l_Late.ReadyState);
    }

    [Fact]
    public void UpdateGetsOneJpegOfItsSizeOnlyOnItsOwnConnection()
    {
        using (var l_Session = new Session())
        {
            // A second client that sends nothing; its count must stay zero, so replies go only to
            // the connection that asked.
            var l_Other = new WebSocket(Session.Address);
            var l_OtherReplies = 0;
            l_Other.OnMessage += (p_Sender, p_Args) => l_OtherReplies++;
            l_Other.Connect();

            l_Session.Send(320, 240);
            Assert.Equal(Tuple.Create(320, 240), Session.JpegSize(l_Session.Reply()));
            // A new size rebuilds the cached textures.
            l_Session.Send(160, 90);
            Assert.Equal(Tuple.Create(160, 90), Session.JpegSize(l_Session.Reply()));
            // Half a second of frames brings no further reply, so each request is answered once.
            Assert.Null(l_Session.Reply(0.5));
            Assert.Equal(0, l_OtherReplies);
            l_Other.Close();
        }
    }

    [Fact]
    public void ColorIndexSetsTheModelsMaterialAndOutOfRangeKeepsIt()
    {
        using (var l_Session = new Session())
        {
            l_Session.Send(color: "2");
            Assert.NotNull(l_Session.Reply());
            Assert.Same(l_Session.Scene.Materials[2], l_Session.Scene.Model.material);
            // Index 3 is one past the three materials, so the model keeps the blue from before.
            l_Session.Send(color: "3");
            Assert.NotNull(l_Session.Reply());
            Assert.Same(l_Session.Scene.Materials[2], l_Session.Scene.Model.material);
        }
    }

    [Fact]
    public void EnvironmentIndexSetsTheSkyboxAndOutOfRangeKeepsIt()
    {
        using (var l_Session = new Session())
        {
            l_Session.Send(environment: "1");
            Assert.NotNull(l_Session.Reply());
            Assert.Same(l_Session.Scene.Skyboxes[1], RenderSettings.skybox);
            // Only two skyboxes exist, so index 2 leaves the second one in place.
            l_Session.Send(environment: "2");
            Assert.NotNull(l_Session.Reply());
            Assert.Same(l_Session.Scene.Skyboxes[1], RenderSettings.skybox);
        }
    }

    [Fact]
    public void OrbitPlacesTheCameraAroundTheTargetFacingItWithTheFieldOfView()
    {
        using (var l_Session = new Session())
        {
            var l_Camera = l_Session.Scene.Camera;
            l_Session.Send(distance: 2, fov: 40);
            Assert.NotNull(l_Session.Reply());
            AssertNear(new Vector3(0, 0, -2), l_Camera.transform.position);
            // Forward, rotated, points from the camera to the target at the origin.
            AssertNear(new Vector3(0, 0, 1), l_Camera.transform.rotation * new Vector3(0, 0, 1));
            Assert.Equal(40, l_Camera.fieldOfView);

            // Send's defaults keep distance 2 and pitch 0; a yaw of 90 moves the camera from -z to
            // -x, still facing the origin.
            l_Session.Send(yaw: 90);
            Assert.NotNull(l_Session.Reply());
            AssertNear(new Vector3(-2, 0, 0), l_Camera.transform.position);
            AssertNear(new Vector3(1, 0, 0), l_Camera.transform.rotation * new Vector3(0, 0, 1));

            // Yaw falls back to its default of 0 here. With pitch 30 and distance 3, y = 3·sin 30°
            // = 1.5 and z = -3·cos 30° ≈ -2.598.
            l_Session.Send(pitch: 30, distance: 3);
            Assert.NotNull(l_Session.Reply());
            AssertNear(new Vector3(0, 1.5f, -2.598f), l_Camera.transform.position);
            AssertNear(new Vector3(30, 0, 0), l_Camera.transform.eulerAngles);
        }
    }

    private static void AssertNear(Vector3 p_Expected, Vector3 p_Actual)
    {
        Assert.True(Vector3.Distance(p_Expected, p_Actual) < 0.01, string.Format("{0} {1} {2}", p_Actual.x, p_Actual.y, p_Actual.z));
    }

    [Fact]
    public void OnlyTheNewerOfTwoQueuedRequestsIsRendered()
    {
        using (var l_Session = new Session())
        {
            l_Session.Send(320, 240);
            l_Session.Send(160, 90);
            // Both reach the queue before the next frame.
            System.Threading.Thread.Sleep(500);
            // Only the later 160×90 request is answered; the 320×240 one gets no reply at all.
            Assert.Equal(Tuple.Create(160, 90), Session.JpegSize(l_Session.Reply()));
            Assert.Null(l_Session.Reply(0.5));
        }
    }

    [Fact]
    public void BadSizeGetsNoImageAndTheNextRequestIsAnswered()
    {
        using (var l_Session = new Session())
        {
            // A zero width, and then a height of 16385 (one past maxTextureSize), each get no
            // reply within a second; the default 64×48 request after them is still answered.
            l_Session.Send(width: 0);
            Assert.Null(l_Session.Reply(1));
            l_Session.Send(height: SystemInfo.maxTextureSize + 1);
            Assert.Null(l_Session.Reply(1));
            l_Session.Send();
            Assert.NotNull(l_Session.Reply());
        }
    }

    [Fact]
    public void EachOfThirtyRequestsSentAfterTheLastReplyIsAnswered()
    {
        using (var l_Session = new Session())
        {
            for (var l_Index = 0; l_Index < 30; l_Index++)
            {
                l_Session.Send();
                Assert.NotNull(l_Session.Reply(2));
            }
        }
    }

    [Fact]
    public void AMessageOfAnotherTypeIsIgnored()
    {
        using (var l_Session = new Session())
        {
            // Every other field holds a default that is answered elsewhere, so the type alone is
            // why no reply comes.
            l_Session.Send(type: "ROTATE");
            Assert.Null(l_Session.Reply(1));
        }
    }

    [Fact]
    public void RequestIdsArePrefixedAndTenUppercaseLettersOrDigits()
    {
        Assert.Matches(new Regex("^UpdateRequest_[A-Z0-9]{10}$"), UniqueIdGenerator.GenerateId("UpdateRequest"));
    }
}
