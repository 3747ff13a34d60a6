using System;
using System.IO;
using Play;
using UnityEngine;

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
    }
}
