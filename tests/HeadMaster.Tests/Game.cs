using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Play;
using UnityEngine;
using Xunit;

namespace HeadMaster.Tests
{
    /// <summary>
    /// The game as play/ starts it, with its saves in a fresh folder, driven by play's own commands.
    /// </summary>
    public class Game
    {
        // The game's web requests go through this port (the server stand-in listens there when a test starts it);
        // set before the first request, as the game's HttpClient reads it once.
        public const int ServerPort = 18765;

        static Game()
        {
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ServerPort);
            Environment.SetEnvironmentVariable("https_proxy", "http://127.0.0.1:" + ServerPort);
        }

        public Game()
        {
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "headmaster-test-" + Guid.NewGuid().ToString("N"));
            Host.Reset();
            Scene.Build();
            Commands.Frames(Commands.FramesAfter);
        }

        public string Run(string line)
        {
            return Commands.Run(line);
        }

        public string Look()
        {
            return Commands.Run("look");
        }

        /// <summary>
        /// Start screen, slot 1, the school's name, then the tutorial clicked through to its end.
        /// </summary>
        public void NewSchool(string name)
        {
            Run("call StartManager.OnStartClick");
            Run("click Slot1/CreateButton");
            Run("type NameInput " + name);
            Run("call CreateManager.OnConfirmClick");
            for (int i = 0; i < 100 && StageManager.Instance.State == StageState.Guide; i++)
            {
                Run("call GuideControl.OnButtonClick");
            }
        }

        /// <summary>
        /// Runs a command on another thread: whether it ends within a minute (a frame that loops forever never does).
        /// </summary>
        public bool Ends(string line)
        {
            return Task.Run(() => Run(line)).Wait(TimeSpan.FromMinutes(1));
        }

        public bool Shows(string text)
        {
            return Look().Contains(text);
        }

        /// <summary>
        /// The text of the first shown object whose path ends with path, or null.
        /// </summary>
        public string Text(string path)
        {
            Match m = Regex.Match(Look(), "/" + Regex.Escape(path) + " \"(.*)\"");
            return m.Success ? m.Groups[1].Value : null;
        }

        public string Title()
        {
            return Text("PopupPanel/TitleText");
        }

        // 弹窗内容，去掉称呼
        public string Content()
        {
            return Text("PopupPanel/ContentText")?.Replace("校长大人:\\n　　", "");
        }

        public void Date(int year, int month, int day)
        {
            StageManager.Instance.TimeManager.Init(year, month, day);
        }

        /// <summary>
        /// Lets days pass, wait seconds at a time, until done holds (at most steps steps; returns whether it held).
        /// What the random game brings on the way is answered: a course plan filled, an enrolment plan confirmed,
        /// a screen a popup opened closed; a popup gets its right button for the bill (月度开支) and the titles in
        /// take, the middle one for the spending warning, else it is declined (left) or acknowledged (middle);
        /// a popup that stays open (e.g. short of money) gets its next button.
        /// </summary>
        public bool Until(Func<bool> done, int steps, float wait, params string[] take)
        {
            string last = null;
            int tries = 0;
            for (int i = 0; i < steps && !done(); i++)
            {
                string look = Look();
                Match screen = Regex.Match(look, "\\{(Score|Budget|Sheet|Admit|Tstate|Sponsor|Hdetail|Sstate)Control\\}");
                string[] buttons = new[] { "Left", "Middle", "Right" }.Where(b => look.Contains("PopupPanel/" + b + "Button [button]")).ToArray();
                if (look.Contains("{CourseControl}"))
                {
                    Run(Text("OverplusText") == "0" ? "call CourseControl.OnConfirmClick" : "click CourseItem(Clone)/Child2");
                }
                else if (look.Contains("EnrollPanel {EnrollControl}"))
                {
                    Run("call EnrollControl.OnConfirmClick");
                }
                else if (screen.Success)
                {
                    Run("call " + screen.Groups[1].Value + "Control.OnCloseClick");
                }
                else if (buttons.Length > 0)
                {
                    string title = Title(), key = title + Content();
                    tries = key == last ? tries + 1 : 0;
                    last = key;
                    int first = title == "月度开支" || take.Contains(title) ? buttons.Length - 1 : title == "开支提醒" ? Math.Max(0, Array.IndexOf(buttons, "Middle")) : 0;
                    Run("click PopupPanel/" + buttons[(first + tries) % buttons.Length] + "Button");
                }
                else
                {
                    Run("wait " + wait.ToString(CultureInfo.InvariantCulture));
                }
            }
            return done();
        }

        /// <summary>
        /// Days pass (see Until) until the popup titled title shows: its content.
        /// </summary>
        public string Await(string title, int steps = 400, float wait = 1)
        {
            Assert.True(Until(() => Title() == title, steps, wait), "no popup " + title + "\n" + Look());
            return Content();
        }

        /// <summary>
        /// Popups, plans and their screens answered (see Until) until the game runs with nothing open.
        /// </summary>
        public void Settle()
        {
            Until(() => StageManager.Instance.State != StageState.Popup && !Regex.IsMatch(Look(), "PopupPanel/|EnrollPanel \\{"), 50, 0.1f);
        }

        /// <summary>
        /// The first enrolment's popup, after any the new school gets before it, opens the plan screen.
        /// </summary>
        public void Enrolment()
        {
            Await("招生开始");
            Run("click PopupPanel/MiddleButton");
        }
    }
}
