/*
 * Exercises helper classes and scene components through the Engine and World harness, checking
 * what they record rather than what is rendered. GUI helpers run inside the nested Gui component,
 * whose OnGUI calls a test's delegate, so its draw calls land in Engine.guiDraws. FixedSteps
 * counts fixed updates, so a rotation can be checked against the steps that really ran. The math
 * helpers are checked with worked numbers and need no world. The scene tests boot the game,
 * usually press PlayOffline, then check transforms, textures or values, and most end with
 * World.NoErrors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.GUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The helpers that no script calls, and the components that the start's scenes hold.
/// </summary>
public class HelperTests
{
    // Runs one OnGUI in a fresh world; what it draws is in Engine.guiDraws, what it breaks in Engine.errors.
    class Gui : MonoBehaviour
    {
        /// <summary>
        /// Must be set before the first Engine.Step, since OnGUI calls it with no null check.
        /// </summary>
        public Action draw;

        void OnGUI()
        {
            draw();
        }
    }

    /// <summary>
    /// Counts FixedUpdate calls, because the number of fixed steps in a run of frames depends on
    /// the frame length and is not the frame count.
    /// </summary>
    class FixedSteps : MonoBehaviour
    {
        public int count;

        void FixedUpdate()
        {
            count++;
        }
    }

    /// <summary>
    /// Resets the world, adds one Gui running draw and steps once, so the delegate's draws are the
    /// only ones recorded.
    /// </summary>
    static void OnGUI(Action draw)
    {
        Engine.Reset();
        new GameObject("Gui").AddComponent<Gui>().draw = draw;
        Engine.Step();
    }

    /// <summary>
    /// Compares by distance within 1e-3, so float error in transforms and matrix math does not fail
    /// a test; the message shows both vectors.
    /// </summary>
    static void AssertNear(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + expected + ", got " + actual);
    }

    [Fact]
    public void ScopesPairAndEventsAreTold()
    {
        Rect rect = new Rect(10f, 10f, 100f, 50f);
        Vector2 scroll = Vector2.zero;
        List<string> events = new List<string>();
        Engine.Reset();
        new GameObject("Gui").AddComponent<Gui>().draw = () =>
        {
            events.Add(Event.current.type + " " + Event.current.IsMouseDown(0) + " " + Event.current.IsMouseUp());
            using (new AreaLayout(rect))
            using (new Group(rect))
            using (new ScrollView(ref scroll))
            using (new HorizontalLayout(1, 1))
            using (new VerticalLayout(0, 1))
            {
            }
        };
        // With button 0 held when the step runs, OnGUI is called for Repaint and then for
        // MouseDown, and the events list records them in that order.
        Input.SetMouseButton(0, true);
        Engine.Step();
        World.NoErrors();
        // Begins come in nesting order and ends in reverse, as each using disposes its scope.
        // HorizontalLayout(1, 1) puts a FlexibleSpace after its begin and another before its end,
        // while VerticalLayout(0, 1) adds only the one before its end.
        Assert.Equal(new[] { "BeginArea", "BeginGroup", "BeginScrollView", "BeginHorizontal", "FlexibleSpace", "BeginVertical", "FlexibleSpace", "EndVertical", "FlexibleSpace", "EndHorizontal", "EndScrollView", "EndGroup", "EndArea" },
            Engine.guiDraws.Select(d => d.Split(' ')[0]));
        Assert.Equal(new[] { "Repaint False False", "MouseDown True False" }, events);
    }

    [Fact]
    public void GuiUtilsFillSeparateAndKeepState()
    {
        Color after = Color.clear;
        OnGUI(() =>
        {
            GUIUtils.FillRect(new Rect(1f, 2f, 3f, 4f), Color.red);
            // Read after FillRect, to show that GUI.color is white again after drawing in red.
            after = GUI.color;
        });
        Assert.Equal(new[] { "DrawTexture " + new Rect(1f, 2f, 3f, 4f) + " " + GUIUtils.whiteTexture.name + " " + Color.red }, Engine.guiDraws);
        Assert.Equal(Color.white, GUIUtils.whiteTexture.GetPixel(0, 0));
        Assert.Equal(Color.white, after);

        // Cells come row by row, x changing before y: a 100 by 50 rect split 2 by 2 gives four 50
        // by 25 cells.
        Assert.Equal(new[] { new Rect(0f, 0f, 50f, 25f), new Rect(50f, 0f, 50f, 25f), new Rect(0f, 25f, 50f, 25f), new Rect(50f, 25f, 50f, 25f) },
            GUIUtils.Separate(new Rect(0f, 0f, 100f, 50f), 2, 2));

        // The same id gives back the same instance, and another id gives a different one.
        List<int> state = GUIUtils.GetStateObject<List<int>>(1);
        Assert.Same(state, GUIUtils.GetStateObject<List<int>>(1));
        Assert.NotSame(state, GUIUtils.GetStateObject<List<int>>(2));
    }

    [Fact]
    public void BoxRectAndMatrixHelpers()
    {
        // Min and max are the centre minus and plus half the size: centre (2, 0, 0) with size (4,
        // 2, 2) spans (0, -1, -1) to (4, 1, 1).
        Box box = Box.CenterSize(new Vector3(2f, 0f, 0f), new Vector3(4f, 2f, 2f));
        AssertNear(new Vector3(0f, -1f, -1f), box.min);
        AssertNear(new Vector3(4f, 1f, 1f), box.max);
        // Add shifts the whole box: the centre moves to (3, 1, 1) and the size stays (4, 2, 2),
        // matching MinMax from (1, 0, 0) to (5, 2, 2).
        box.Add(Vector3.one);
        Box moved = Box.MinMax(new Vector3(1f, 0f, 0f), new Vector3(5f, 2f, 2f));
        AssertNear(moved.center, box.center);
        AssertNear(moved.size, box.size);

        // Width grows by 4 and height by 2, split evenly on both sides, so x moves by -2 and y by
        // -1.
        Assert.Equal(new Rect(-2f, -1f, 14f, 12f), RectUtils.ResizeAroundCenter(new Rect(0f, 0f, 10f, 10f), 4, 2));
        // Position and size are scaled per axis: x 1 and width 3 double, while y 2 and height 4
        // halve.
        Assert.Equal(new Rect(2f, 1f, 6f, 2f), RectUtils.Scale(new Rect(1f, 2f, 3f, 4f), new Vector2(2f, 0.5f)));
        // Maps (1, 1, 1) to (5 + 2, 6 + 3, 1), so the first two values offset and the last two
        // scale x and y. The rect then becomes x 5 + 2 times 1, y 6 + 3 times 2, width 2 times 3
        // and height 3 times 4.
        Matrix4x4 matrix = MatrixUtils.Create(5f, 6f, 2f, 3f);
        AssertNear(new Vector3(7f, 9f, 1f), matrix.MultiplyPoint(Vector3.one));
        Assert.Equal(new Rect(7f, 12f, 6f, 12f), RectUtils.Mul(new Rect(1f, 2f, 3f, 4f), matrix));
    }

    [Fact]
    public void GizmoTypeDrawerDrawsEachType()
    {
        Engine.Reset();
        // Values are visited in declaration order, matching the expected list; size 2 becomes
        // radius 1 for the spheres and a side of 2 for the cubes.
        foreach (GizmoType type in Enum.GetValues(typeof(GizmoType)))
        {
            GizmoTypeDrawer.Draw(Vector3.one, type, Color.green, 2f);
        }
        string at = " " + Vector3.one + " ", color = " " + Color.green;
        Assert.Equal(new[] { "Gizmos.DrawWireSphere" + at + "radius 1.00" + color, "Gizmos.DrawSphere" + at + "radius 1.00" + color,
            "Gizmos.DrawWireCube" + at + "size " + Vector3.one * 2f + color, "Gizmos.DrawCube" + at + "size " + Vector3.one * 2f + color }, Engine.guiDraws);
    }

    [Fact]
    public void TracerFliesThenGoesOut()
    {
        Engine.Reset();
        TracerBehaviour tracers = new GameObject("Tracers").AddComponent<TracerBehaviour>();
        // A step alone creates no tracer; one appears only after FireTracer.
        Engine.Step();
        Assert.Null(GameObject.Find("Tracer"));
        tracers.FireTracer(tracers.transform, new Vector3(0f, 0f, 10f));
        Engine.Step();
        GameObject tracer = GameObject.Find("Tracer");
        // After one frame the tracer has moved along z by 100 units per second of frame time,
        // toward the target.
        AssertNear(new Vector3(0f, 0f, 100f * Engine.frameLength), tracer.transform.position);
        Engine.RunSeconds(0.5f);
        // Half a second later the object is still valid but deactivated.
        Assert.False(tracer.activeSelf);
        World.NoErrors();
    }

    [Fact]
    public void NameLabelFacesTheCamera()
    {
        World.Boot();
        World.Run("click PlayOffline", "frames 5");
        // A player model as the prefab holds it, shown as for a remote player.
        GameObject model = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("NetworkPrefabs/Player").transform.Find("Model1").gameObject);
        Transform label = model.transform.Find("NameLabel");
        // The model is copied from an inactive prefab child, so it must be activated before the
        // label's update can run.
        model.SetActive(true);
        Engine.Step();
        AssertNear(Camera.main.transform.forward, label.forward);
        // Guards against passing only because the label and the camera both face world forward.
        Assert.True(Vector3.Angle(Vector3.forward, label.forward) > 1f);
        World.NoErrors();
    }

    [Fact]
    public void SpinnerTurnsBySpeedPerFixedStep()
    {
        World.Boot();
        Transform spinner = UnityEngine.Object.FindObjectOfType<MenuManager>().gettingInformation.transform.Find("Spinner");
        FixedSteps steps = new GameObject("Steps").AddComponent<FixedSteps>();
        // Activating the spinner's parent panel lets the spinner's own updates run.
        spinner.parent.gameObject.SetActive(true);
        Engine.Run(30);
        // Thirty frames give a range of fixed steps rather than exactly 30, so the count from
        // FixedSteps is used below.
        Assert.InRange(steps.count, 20, 30);
        // The spinner turns by minus speed degrees about z per fixed step, checked to two decimals
        // of an angle.
        Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0f, 0f, -spinner.GetComponent<RotateUI>().speed * steps.count), spinner.rotation), 2);
    }

    [Fact]
    public void PortalCamerasRenderToTheCapsulesAndFaceAway()
    {
        World.Boot();
        World.Run("click PlayOffline", "frames 5");
        foreach (string name in new[] { "RedCapsule", "BlueCapsule" })
        {
            // Each capsule's PortalCamera renders into a texture that the capsule's own material
            // shows, and it points along the line from the main camera to itself.
            Transform portal = GameObject.Find(name).transform.Find("PortalCamera");
            RenderTexture texture = portal.GetComponent<Camera>().targetTexture;
            Assert.NotNull(texture);
            Assert.Same(texture, portal.parent.GetComponent<Renderer>().material.mainTexture);
            AssertNear((portal.position - Camera.main.transform.position).normalized, portal.forward);
        }
        World.NoErrors();
    }

    [Fact]
    public void MapInformationSetsTheWaterLevel()
    {
        World.Boot();
        World.Run("click PlayOffline");
        // Steps until the game scene is active, at most ten times, so the map exists before it is
        // changed.
        for (int i = 0; i < 10 && SceneManager.GetActiveScene().name != "game"; i++)
        {
            Engine.Step();
        }
        // As if the map file held another level: the scene's value wins at Start.
        Map.instance.waterLevel = 0;
        // One more step runs MapInformation's Start, which writes the scene's water level of 4
        // over the map's.
        Engine.Step();
        Assert.Equal(World.Find<MapInformation>("MapInformation").waterLevel, Map.instance.waterLevel);
        Assert.Equal(4, Map.instance.waterLevel);
    }
}
