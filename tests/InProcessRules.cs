// Rules the host cannot show, run in this process through the game's own classes (no scene). The
// game keeps static state, so these run one at a time in their own collection.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Weltavex;
using Xunit;
using Theme = Weltavex.GameManager.ThemeEnum;

namespace Tests
{
    /// <summary>
    /// Tests tagged with this collection never run in parallel, so no two of them touch the game's
    /// static state at once. The class stays empty because xUnit only reads its attribute.
    /// </summary>
    [CollectionDefinition("InProcess", DisableParallelization = true)]
    public class InProcessCollection
    {
    }

    [Collection("InProcess")]
    public class InProcessRules
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test. It calls
        /// Engine.Reset, then gives the engine's data folder and the PlayerPrefs file a fresh temp
        /// folder, so values stored by an earlier test are not read back. HostRun deletes that
        /// folder at process exit.
        /// </summary>
        public InProcessRules()
        {
            Engine.Reset();
            string dir = HostRun.NewFolder();
            Engine.DataFolder = dir;
            PlayerPrefs.FilePath = Path.Combine(dir, "PlayerPrefs.txt");
        }

        [Fact]
        public void ThemesStepVoidTunnelDeepSeaThenEXAndStopAtTheEnds()
        {
            // The themes in stepping order. Each adjacent pair is checked both ways: ThemeAdd goes
            // Void to Tunnel to DeepSea to EX, and ThemeMinus goes back.
            Theme[] order = { Theme.Void, Theme.Tunnel, Theme.DeepSea, Theme.EX };
            for (int i = 0; i + 1 < order.Length; i++)
            {
                Assert.Equal(order[i + 1], order[i].ThemeAdd());
                Assert.Equal(order[i], order[i + 1].ThemeMinus());
            }
            // At the ends a step stays put instead of wrapping: EX plus one is EX, Void minus one
            // is Void, and Null maps to itself both ways.
            Assert.Equal(Theme.EX, Theme.EX.ThemeAdd());
            Assert.Equal(Theme.Void, Theme.Void.ThemeMinus());
            Assert.Equal(Theme.Null, Theme.Null.ThemeAdd());
            Assert.Equal(Theme.Null, Theme.Null.ThemeMinus());
        }

        [Fact]
        public void TwoFingersGiveTheirMeanHeightAndTheirDifferenceAsRoll()
        {
            StartRound();
            // A phone's band: middle at 40% of the 1080 height (432), half-height 70% (756).
            Near(0, 0.5f, InputManager.TouchInputCal(new Vector2(200, 810), new Vector2(1720, 810)));
            // Height is the mean of the two fingers measured from the 432 middle over 756. For 810
            // and 432 the mean is 621, and (621 - 432) / 756 = 0.25. Roll is their difference over
            // 756: (810 - 432) / 756 = 0.5, positive when the left finger is the one at 810.
            Near(0.5f, 0.25f, InputManager.TouchInputCal(new Vector2(200, 810), new Vector2(1720, 432)));
            Near(-0.5f, 0.25f, InputManager.TouchInputCal(new Vector2(1720, 810), new Vector2(200, 432)));
            // Both fingers at 5000 would give (5000 - 432) / 756, about 6.04, but the result is
            // capped at 1.
            Near(0, 1, InputManager.TouchInputCal(new Vector2(200, 5000), new Vector2(1720, 5000)));
            // YInverse only negates the height: the 0.5 of the first case becomes -0.5. It is
            // turned back off, since the next steps expect the plain sign.
            InputManager.YInverse = true;
            Near(0, -0.5f, InputManager.TouchInputCal(new Vector2(200, 810), new Vector2(1720, 810)));
            InputManager.YInverse = false;

            // Held fingers, with the default sensitivity (factor 1.2): secure touch measures from
            // the 756 line, plain touch from where each finger came down.
            Fingers(TouchPhase.Began, 300);
            Fingers(TouchPhase.Moved, 678);
            // Secure touch: (678 - 756) / 756 * 1.2, about -0.124, where 756 is the line secure
            // touch measures from.
            Near(0, (678 - 756) / 756f * 1.2f, InputManager.InputData);
            InputManager.SecureTouchFlag = false;
            Fingers(TouchPhase.Stationary, 678);
            // With secure touch off the start is the Began height 300: (678 - 300) / 756 * 1.2 =
            // 0.6.
            Near(0, (678 - 300) / 756f * 1.2f, InputManager.InputData);
            Fingers(TouchPhase.Ended, 678);
            Near(0, 0, InputManager.InputData);
            // Fingers less than half the screen's width apart do not steer.
            Fingers(TouchPhase.Began, 300, 700, 1300);
            // Here x0 is 700 and x1 is 1300, only 600 apart against the default pair's 1520, so
            // the held fingers at 678 give (0, 0).
            Fingers(TouchPhase.Moved, 678, 700, 1300);
            Near(0, 0, InputManager.InputData);
        }

        [Fact]
        public void TiltSteersFromTheAttitudeAtTheRoundsStart()
        {
            // Gyro input and a 30° starting pitch are set before StartRound, so the round's
            // starting attitude is the one later tilts are measured from.
            PlayerPrefs.SetInt("InputType", (int)InputManager.inputTypeEnum.Gyro);
            Input.SimAttitude = Quaternion.Euler(30, 0, 0);
            StartRound();
            Tilt(40, 0);
            // Pitch 40 against the starting 30 gives 10° * 0.03 * 1.2 = 0.36 on y.
            Near(0, 10 * 0.03f * 1.2f, InputManager.InputData);
            Tilt(30, 20);
            // A 20° roll gives -0.72 on x, opposite in sign to the roll.
            Near(-20 * 0.03f * 1.2f, 0, InputManager.InputData);
            Tilt(30, -60);
            // A -60° roll would give 60 * 0.03 * 1.2 = 2.16, which is capped at 1.
            Near(1, 0, InputManager.InputData);
            InputManager.YInverse = true;
            Tilt(40, 0);
            Near(0, -10 * 0.03f * 1.2f, InputManager.InputData);
            InputManager.YInverse = false;
        }

        [Fact]
        public void AnUnpaidAnswerReachesItsCallerOnceAndARefusedLicenceQuits()
        {
            // The quit path is checked by its "[quit]" line, so console output is captured. The
            // finally block puts the console back and resets the engine, so a later test neither
            // writes into this writer nor starts with a quit requested.
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                var platform = new GameObject("KPlatformNew").AddComponent<KPlatformNew>();
                var codes = new List<int>();
                // The purchase answer does not arrive during the call: codes is still empty until
                // the next Engine.Frame, and then it holds code 1.
                KPlatformNew.PurchaseWX(ZenWidget.Purchase_ID, (code, data) => codes.Add(code));
                Engine.Frame();
                Assert.Equal(new[] { 1 }, codes);
                // A later platform message with protocol 21 adds no second code, so the caller is
                // answered once.
                platform.Callback("{\"protocol\":21,\"result\":1,\"data\":{}}");
                Assert.Single(codes);

                // The refused licence does not quit at once: QuitRequested turns true only after
                // the next frame, which also prints "[quit]".
                KPlatformNew.CheckLicense(KPlatformNew.CheckLicenseCB);
                Assert.False(Engine.QuitRequested);
                Engine.Frame();
                Assert.True(Engine.QuitRequested);
                Assert.Contains("[quit]", output.ToString());
            }
            finally
            {
                Console.SetOut(console);
                Engine.Reset();
            }
        }

        /// <summary>
        /// A hidden achievement is revealed and takes its steps; a standard one is unlocked.
        /// </summary>
        [Fact]
        public void CompletingAnAchievementRevealsAHiddenOneAndUnlocksAStandardOne()
        {
            // The incremental achievement has 3 steps and starts in its default state. The
            // standard one is created already revealed.
            var steps = new GPAchievement("ACHIEVEMENT_ID_VOID", "Void", GPAchievementType.TYPE_INCREMENTAL, 3);
            var standard = new GPAchievement("ACHIEVEMENT_ID_CURTAIN", "Curtain", GPAchievementType.TYPE_STANDARD, 0, GPAchievementState.STATE_REVEALED);
            GooglePlayManager.Instance.Achievements.AddRange(new[] { steps, standard });
            // Completing Void with 1 step must both reveal the hidden achievement and move its
            // steps to 1.
            KPlatformNew.CompleteAchievement(KPlatformNew.AchievementEnum.Void, 1);
            Assert.Equal(GPAchievementState.STATE_REVEALED, steps.State);
            Assert.Equal(1, steps.CurrentSteps);
            KPlatformNew.CompleteAchievement(KPlatformNew.AchievementEnum.Curtain);
            Assert.Equal(GPAchievementState.STATE_UNLOCKED, standard.State);
        }

        [Fact]
        public void StoredLowQualityTurnsTheCameraEffectsOffAtLaunch()
        {
            // Quality is stored as Low before the load, so it is read during the EndLoad of a
            // scene-like start.
            PlayerPrefs.SetInt("Quality", (int)KQuality.QualityEnum.Low);
            var cam = new GameObject("Main Camera", typeof(Camera), typeof(FxPro), typeof(BlurBehind));
            cam.tag = "MainCamera";
            Engine.BeginLoad();
            // The RenderManager is created between BeginLoad and EndLoad, like an object of the
            // loaded scene. It gets an empty colour table so it has one to read.
            new GameObject("RenderManager").AddComponent<RenderManager>().colorDefineArr = new RenderManager.ColorDefine[0];
            Engine.EndLoad();
            Assert.False(cam.GetComponent<FxPro>().enabled);
            Assert.False(cam.GetComponent<BlurBehind>().enabled);
            // Setting Quality at run time also reaches the camera: High turns both effects back
            // on.
            KQuality.Quality = KQuality.QualityEnum.High;
            Assert.True(cam.GetComponent<FxPro>().enabled);
            Assert.True(cam.GetComponent<BlurBehind>().enabled);
        }

        /// <summary>
        /// An InputManager as the scene has it, told that a round starts.
        /// </summary>
        static void StartRound()
        {
            // The new InputManager gets one frame before the status change to Gaming, as it would
            // in a scene before a round starts.
            new GameObject("InputManager").AddComponent<InputManager>();
            Engine.Frame();
            GameManager.GameStatusChange(GameManager.GameStatusEnum.Gaming);
        }

        static void Fingers(TouchPhase phase, float y, float x0 = 200, float x1 = 1720)
        {
            // Each call replaces the touches with two fingers, ids 0 and 1, at the same height.
            // After an Ended frame the list is emptied, so the following frame sees no touches.
            Input.SimTouches.Clear();
            Input.SimTouches.Add(new Touch { fingerId = 0, position = new Vector2(x0, y), phase = phase });
            Input.SimTouches.Add(new Touch { fingerId = 1, position = new Vector2(x1, y), phase = phase });
            Engine.Frame();
            if (phase == TouchPhase.Ended) Input.SimTouches.Clear();
        }

        static void Tilt(float pitch, float roll)
        {
            // Pitch goes on the x axis and roll on the z axis, with yaw kept at zero.
            Input.SimAttitude = Quaternion.Euler(pitch, 0, roll);
            Engine.Frame();
        }

        static void Near(float x, float y, Vector2 v)
        {
            // Both axes must be within 1e-3 of the expected value. The message gives both pairs so
            // a failing step can be traced.
            Assert.True(Math.Abs(v.x - x) < 1e-3 && Math.Abs(v.y - y) < 1e-3, "expected (" + x + ", " + y + "), got (" + v.x + ", " + v.y + ")");
        }
    }
}
