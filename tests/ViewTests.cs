/*
 * Tests for the camera and view components, each built on bare objects after World.Setup and
 * driven one frame at a time by Host, with input set through Host.SetAxis. Expected poses encode
 * per-frame arithmetic: axis values, speeds and offsets multiplied by the frame count. Each test
 * sets its own axes and objects, and an axis stays at its last value until the test resets it.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J15: camera and view helpers driven by the frame loop and input axes.</summary>
public class ViewTests
{
    [Fact]
    public void TheCameraOrbitsWithTheMouseAndWalksAlongItsAxesPitchedOnlyWhenRelative()
    {
        World.Setup();
        GameObject camera = new GameObject("Camera");
        camera.AddComponent<MouseOrbitController>();
        AxisWalkController walk = camera.AddComponent<AxisWalkController>();
        Host.Frame();
        Host.SetAxis("Mouse X", 1.5f);
        // Sixty frames at 1.5 should give the 90 degree yaw asserted below, since 1.5 × 60 = 90.
        Host.Frames(60);
        Host.SetAxis("Mouse X", 0);
        Assert.Equal(0, Quaternion.Angle(Quaternion.Euler(0, 90, 0), camera.transform.rotation), 0);

        // With a yaw of 90 degrees, forward points along world +X, so one frame at Forward 1 ends
        // at (1, 0, 0).
        Host.SetAxis("Forward", 1);
        Host.Frame();
        Assert.Equal(new Vector3(1, 0, 0), camera.transform.position);
        walk.RelativeMode = false;
        // Forward is still 1, so this frame adds one unit along X and one along Y, reaching (2, 1,
        // 0).
        Host.SetAxis("Up", 1);
        Host.Frame();
        Assert.Equal(new Vector3(2, 1, 0), camera.transform.position);

        Host.SetAxis("Up", 0);
        // The orbit controller is disabled so that it does not rewrite the rotation set on the
        // next line.
        camera.GetComponent<MouseOrbitController>().enabled = false;
        // Pitched 90 degrees, the camera looks straight down, so its forward has no horizontal
        // part. The non-relative walk then stays put, and the relative walk follows forward down
        // one unit to (2, 0, 0).
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        Host.Frame();
        Assert.Equal(new Vector3(2, 1, 0), camera.transform.position);
        walk.RelativeMode = true;
        Host.Frame();
        Assert.Equal(new Vector3(2, 0, 0), camera.transform.position);
    }

    [Fact]
    public void PreviewsSpinCamerasKeepTheirRotationAndDemoCamerasMove()
    {
        World.Setup();
        GameObject spin = new GameObject("Spin");
        spin.AddComponent<RotatePreview>().Speed = 30;
        GameObject kept = new GameObject("Kept");
        kept.transform.rotation = Quaternion.Euler(0, 45, 0);
        kept.AddComponent<KeepRotation>();
        kept.AddComponent<RotatePreview>();
        GameObject demo = new GameObject("Demo");
        demo.transform.rotation = Quaternion.Euler(0, 90, 0);
        demo.AddComponent<DemoCamera>().move = new Vector3(0, 0, 0.5f);
        // The expected 30 degrees after 60 frames equals Speed. The demo camera's 0.5 local-z step
        // per frame, turned to world X by the 90 degree yaw, gives 0.5 × 60 = 30.
        Host.Frames(60);
        Assert.Equal(0, Quaternion.Angle(Quaternion.Euler(0, 30, 0), spin.transform.rotation), 0);
        // KeepRotation holds the 45 degree yaw even with a RotatePreview on the same object.
        Assert.Equal(0, Quaternion.Angle(Quaternion.Euler(0, 45, 0), kept.transform.rotation), 0);
        Assert.Equal(new Vector3(30, 0, 0), demo.transform.position);
    }

    [Fact]
    public void TheCameraRectFollowsItsPanelAndTheCameraIsOffWhileThePanelIsHidden()
    {
        World.Setup();
        Screen.width = 800;
        Screen.height = 600;
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(800, 600);
        Canvas canvasComponent = canvas.AddComponent<Canvas>();
        // On the 800×600 canvas, the panel values 400, 0, 400, 300 map to the normalized rect 0.5,
        // 0, 0.5, 0.5 asserted below.
        GameObject panel = Scenes.Element(canvas, "Panel", 400, 0, 400, 300);
        GameObject cameraObject = new GameObject("Camera");
        cameraObject.AddComponent<Camera>();
        CameraRectFitter fitter = cameraObject.AddComponent<CameraRectFitter>();
        fitter.Canvas = canvasComponent;
        fitter.Panel = panel;
        cameraObject.AddComponent<CameraAspectRatio>().AspectRatio = 2;
        Host.Frame();
        Camera camera = cameraObject.GetComponent<Camera>();
        // Rects are compared as strings, so the check uses Rect's formatted text rather than exact
        // floats.
        Assert.Equal(new Rect(0.5f, 0, 0.5f, 0.5f).ToString(), camera.rect.ToString());
        // The aspect comes from CameraAspectRatio, not from the panel's 400:300 shape.
        Assert.Equal(2, camera.aspect);
        Assert.True(camera.enabled);
        panel.SetActive(false);
        Host.Frame();
        Assert.False(camera.enabled);
    }

    [Fact]
    public void VideosLoopOnTheirImageAndBodiesGetTheirCorrections()
    {
        World.Setup();
        GameObject screen = new GameObject("Screen");
        RawImage image = screen.AddComponent<RawImage>();
        MovieTexture video = new MovieTexture();
        screen.AddComponent<VideoTexture>().Video = video;
        GameObject body = new GameObject("Body");
        body.AddComponent<Rigidbody>().isKinematic = true;
        body.AddComponent<ChangeCenterOfMass>().Correction = new Vector3(0, -0.5f, 0);
        GameObject wheel = new GameObject("Wheel");
        WheelCollider rear = wheel.AddComponent<WheelCollider>();
        wheel.AddComponent<RearWheelController>().RearWheel = rear;
        GameObject shell = new GameObject("Shell");
        shell.AddComponent<Rigidbody>().useGravity = false;
        shell.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 300);
        shell.AddComponent<BulletDebug>();
        // Console output is captured for one frame so the BulletDebug line can be checked. It is
        // restored before the asserts.
        StringWriter log = new StringWriter();
        TextWriter console = System.Console.Out;
        System.Console.SetOut(log);
        Host.Frame();
        System.Console.SetOut(console);

        Assert.Same(video, image.texture);
        Assert.True(video.loop && video.isPlaying);
        Assert.Equal(new Vector3(0, -0.5f, 0), body.GetComponent<Rigidbody>().centerOfMass);
        // The test expects RearWheelController to set the rear wheel's steer angle to 90 in the
        // first frame.
        Assert.Equal(90, rear.steerAngle);
        Assert.Contains("Bullet speed: 300 m/s", log.ToString());
    }
}
