using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The parts a scene designer attaches that no scene places: each is attached to objects in the
/// engine stand-in, wired before Awake as a scene load would, and driven by frames and input.
/// The cameras are orthographic at z -10 with size 5, so a world point (x, y) is the pixel
/// (240 + 80x, 400 + 80y).
/// </summary>
public class ComponentTests {
	
	/// <summary>Notes the messages the components send.</summary>
	public class Receiver : MonoBehaviour {
		public List<string> got = new List<string>();
		void OnButtonPressed(string name) { got.Add(name); }
		void OnFramePressed(string name) { got.Add(name); }
		void OnSliderXPressed(float x) { got.Add("SliderX " + x.ToString("0.##")); }
	}
	
	static Camera Cam(string name, string tag = "MainCamera") {
		
		Camera cam = Make.Add<Camera>(name);
		cam.tag = tag;
		cam.transform.position = new Vector3(0f, 0f, -10f);
		return cam;
	}
	
	static void Touch(TouchPhase phase, float x, float y, float dx = 0f, float dy = 0f) {
		
		Engine.touches.Add(new Touch { position = new Vector2(x, y), phase = phase, deltaPosition = new Vector2(dx, dy), deltaTime = Engine.FrameTime });
		Engine.Step();
	}
	
	static void Tap(float x, float y) {
		
		Touch(TouchPhase.Began, x, y);
		Touch(TouchPhase.Ended, x, y);
	}
	
	/// <summary>Down, ten moves adding up to (dx, dy) pixels, up.</summary>
	static void Drag(float x, float y, float dx, float dy) {
		
		Touch(TouchPhase.Began, x, y);
		for (int i = 1; i <= 10; i++) {
			Touch(TouchPhase.Moved, x + dx * i / 10f, y + dy * i / 10f, dx / 10f, dy / 10f);
		}
		Touch(TouchPhase.Ended, x + dx, y + dy);
	}
	
	static void Wait(float seconds) {
		
		for (int i = 0; i < (int)(seconds * 60f); i++) {
			Engine.Step();
		}
	}
	
	[Fact]
	public void ButtonTapSendsItsNameAndDragScrolls() {
		
		Engine.Reset();
		Receiver toPlay = null, toGui = null;
		Transform list = null;
		Engine.Build(() => {
			list = Make.Obj("List").transform;
			Make.Button("List/Bg", 0f, 0f, 6f, 10f, "Scroll");
			GameObject play = Make.Button("List/PlayBtn", 0f, 1f, 2f, 1f);
			play.transform.localPosition = new Vector3(0f, 1f, -1f);
			Make.Button("List/HelpBtn", 0f, -1f, 2f, 1f).transform.localPosition = new Vector3(0f, -1f, -1f);
			Make.Button("SliderX", 0f, -4f, 6f, 1f, "UISlider").transform.localPosition = new Vector3(0f, -4f, -1f);
			toPlay = Make.Add<Receiver>("PlayReceiver");
			toGui = Make.Add<Receiver>("GUIReceiver");
			play.AddComponent<ButtonReceiver>().msgReceiver = toPlay.gameObject;
			ButtonControlScript bcs = Make.Add<ButtonControlScript>("GUI");
			bcs.guiCamera = Cam("GUICamera", "Untagged");
			bcs.buttonTag = "UIButton";
			bcs.lMask = 1 << 5;
			bcs.msgReceiver = toGui.gameObject;
			bcs.playAudio = false;
			bcs.scrollSupport = true;
			bcs.scrollTarget = list;
			bcs.scrollMax = new Vector2(0f, 5f);
			bcs.checkSliders = true;
		});
		
		// The button's own receiver gets its presses, the script's receiver the others'.
		Tap(240f, 480f);
		Tap(240f, 320f);
		Assert.Equal(new[] { "PlayBtn" }, toPlay.got);
		Assert.Equal(new[] { "HelpBtn" }, toGui.got);
		// A slider tells where it was let go.
		Tap(320f, 80f);
		Assert.Equal("SliderX 1", toGui.got[1]);
		
		// Released off the button: no press.
		Touch(TouchPhase.Began, 240f, 480f);
		Touch(TouchPhase.Ended, 400f, 480f);
		// A drag that starts on a button scrolls the list with the finger instead of pressing, and
		// let go, the list glides on up.
		Drag(240f, 480f, 0f, 160f);
		Assert.Single(toPlay.got);
		Assert.Equal(2, toGui.got.Count);
		Assert.InRange(list.position.y, 2.1f, 2.2f);
		Wait(0.8f);
		Assert.InRange(list.position.y, 3f, 4.8f);
		
		// Dragged past scrollMax, the list eases back to it from the release on.
		Drag(240f, 480f, 0f, 160f);
		Assert.InRange(list.position.y, 5.5f, 6.6f);
		Wait(1f);
		Assert.Equal(5f, list.position.y, 3);
	}
	
	[Fact]
	public void MouseDragTurnsCameraAroundTarget() {
		
		Engine.Reset();
		Transform cam = null, target = null;
		Engine.Build(() => {
			target = Make.Obj("Cube").transform;
			target.position = new Vector3(1f, 0f, 0f);
			CamAround orbit = Make.Add<CamAround>("Camera");
			cam = orbit.transform;
			cam.position = new Vector3(1f, 6f, -8f);
			orbit.target = target.gameObject;
		});
		Engine.Step();
		Vector3 start = cam.position;
		
		Engine.mousePosition = new Vector3(240f, 400f, 0f);
		Engine.mouseButtonsDown[0] = Engine.mouseButtonsHeld[0] = true;
		Engine.Step();
		for (int i = 0; i < 30; i++) {
			Engine.mousePosition += new Vector3(10f, 0f, 0f);
			Engine.Step();
		}
		Engine.mouseButtonsHeld[0] = false;
		Engine.mouseButtonsUp[0] = true;
		Engine.Step();
		Vector3 end = cam.position;
		Wait(0.5f);
		
		// Moved on a sphere about the target, still facing it, and still once let go.
		Assert.True(Vector3.Distance(start, end) > 0.5f);
		Assert.Equal(10f, Vector3.Distance(end, target.position), 3);
		Assert.True(Vector3.Dot(cam.forward, (target.position - end).normalized) > 0.9999f);
		Assert.True(cam.position == end);
	}
	
	[Fact]
	public void StripDragsCoastsEasesBackAndTapsFrames() {
		
		Engine.Reset();
		Engine.layers[8] = "Frame";
		Receiver rx = null;
		Transform strip = null;
		Engine.Build(() => {
			Cam("Camera");
			strip = Make.Obj("Strip").transform;
			strip.position = new Vector3(-2f, 0f, 0f);
			for (int i = 0; i < 4; i++) {
				GameObject frame = Make.Obj("Strip/Frame" + i);
				frame.layer = 8;
				frame.transform.localPosition = new Vector3(2f * i, 0f, 0f);
				frame.AddComponent<BoxCollider2D>().size = new Vector2(1.8f, 3f);
			}
			rx = Make.Add<Receiver>("Receiver");
			HorizontalSmoothScroll scroll = Make.Add<HorizontalSmoothScroll>("Scroller");
			scroll.goFrameGroup = strip.gameObject;
			scroll.messageReceiver = rx.gameObject;
		});
		
		Tap(240f, 400f);
		Assert.Equal(new[] { "Frame1" }, rx.got);
		Assert.Equal(Vector3.one, strip.Find("Frame1").localScale);
		
		// Two units left with the finger, then a fling further left, within the ends.
		Drag(240f, 400f, -160f, 0f);
		Assert.Equal(-4f, strip.position.x, 3);
		// It coasts on for scrollDuration (0.5 s), slowing down.
		Wait(0.3f);
		float x = strip.position.x;
		Wait(0.7f);
		Assert.InRange(strip.position.x, -8f, x - 0.05f);
		x = strip.position.x;
		Wait(0.5f);
		Assert.Equal(x, strip.position.x);
		
		// Past the left end (0) it eases back there; drags send no presses.
		Drag(240f, 400f, 640f, 0f);
		Assert.True(strip.position.x > 1f);
		Wait(1f);
		Assert.Equal(0f, strip.position.x, 3);
		Assert.Single(rx.got);
	}
	
	[Fact]
	public void GroupDragsAndCoastsWithinLimits() {
		
		Engine.Reset();
		Transform group = null;
		Engine.Build(() => {
			Cam("Camera");
			group = Make.Obj("Group").transform;
			group.position = new Vector3(0f, -10f, 0f);
			Make.Add<VerticalSmoothScroll>("Scroller").goMoveGroup = group.gameObject;
		});
		
		// Half a unit up with the finger (and the release's first coast step), then it coasts on
		// and stops between the limits.
		Drag(240f, 400f, 0f, 40f);
		Assert.InRange(group.position.y, -9.5f, -9.4f);
		Wait(3f);
		float y = group.position.y;
		Assert.InRange(y, -9f, -7f);
		Wait(1f);
		Assert.Equal(y, group.position.y);
		
		// A fast fling up stops at bottomPosition (0).
		Drag(240f, 400f, 0f, 320f);
		Wait(3f);
		Assert.Equal(0f, group.position.y);
	}
	
	[Fact]
	public void ScoreFadesInRisesAndHidesAfterShowTime() {
		
		Engine.Reset();
		TextMesh tm = null;
		Engine.Build(() => {
			tm = Make.Text("Score", "+50");
			tm.gameObject.AddComponent<ScorePoints>();
		});
		Assert.Equal(0f, tm.color.a);
		
		Wait(1.5f);
		Assert.Equal(1f, tm.color.a);
		Assert.Equal(1.5f, tm.transform.position.y, 2);
		Assert.True(tm.gameObject.activeSelf);
		
		// showTime 2 s, then a second's fade out.
		Wait(1.6f);
		Assert.False(tm.gameObject.activeSelf);
		
		// Taken again from a pool, it starts transparent.
		tm.gameObject.SetActive(true);
		Assert.Equal(0f, tm.color.a);
	}
	
	[Fact]
	public void Test3ShowsFrameRate() {
		
		Engine.Reset();
		TextMesh tm = null;
		Engine.Build(() => {
			tm = Make.Text("FPSText");
			Make.Add<Test3>("FPSCounter").goFPS = tm.gameObject;
		});
		Wait(1f);
		Assert.Equal("60", tm.text);
		Assert.Equal(60, Application.targetFrameRate);
	}
	
	[Fact]
	public void FPSDisplayRemovesItself() {
		
		Engine.Reset();
		Engine.Build(() => Make.Text("FPS").gameObject.AddComponent<FPSDisplay>());
		Engine.Step();
		Assert.Null(GameObject.Find("FPS"));
	}
	
	[Theory]
	[InlineData(typeof(SepiaToneEffect))]
	[InlineData(typeof(TwirlEffect))]
	[InlineData(typeof(VortexEffect))]
	public void ImageEffectRendersThroughItsMaterial(System.Type effect) {
		
		Engine.Reset();
		Camera cam = null;
		ImageEffectBase fx = null;
		Engine.Build(() => {
			cam = Cam("Camera");
			cam.targetTexture = new RenderTexture(480, 800, 24);
			fx = (ImageEffectBase)cam.gameObject.AddComponent(effect);
			fx.shader = Shader.Find("Hidden/" + effect.Name);
		});
		Engine.Step();
		cam.Render();
		
		// The camera's picture went through a material made from the effect's shader.
		Material mat = (Material)typeof(ImageEffectBase).GetProperty("material", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(fx);
		Assert.Same(fx.shader, mat.shader);
		Assert.IsType<RenderTexture>(mat.mainTexture);
	}
}
