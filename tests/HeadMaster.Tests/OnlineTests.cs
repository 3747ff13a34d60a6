/*
 * Drives the game's online features end to end. Each test that needs the server launches a local
 * server process on Game.ServerPort, with files seeded into a new temp data folder, and then pumps
 * frames until asynchronous replies reach the screen. Tests without a server check the paths taken
 * when no request succeeds; the ad, banner, activation and store tests also run without one.
 * Helpers capture Console.Out to read what OpenURL printed, advance game days until a screen
 * condition holds, and format ConfManager prompt texts so that assertions match the game's own
 * strings.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;
using Play;
using Xunit;

namespace HeadMaster.Tests
{
    /// <summary>
    /// The jobs that talk to the game's web server (its stand-in, started here on Game.ServerPort), the ad
    /// SDK stand-in and the activation check.
    /// </summary>
    public class OnlineTests
    {
        // The server stand-in (stubs/Server, built beside the tests) as a child process with a fresh data folder.
        sealed class WebServer : IDisposable
        {
            /// <summary>
            /// Owned by this wrapper: Dispose kills the process if it is still running and then
            /// releases it.
            /// </summary>
            readonly Process _process;

            /// <summary>
            /// files is a flat list of name and content pairs. Even indices are file names and each
            /// is followed by its text, so the length must be even.
            /// </summary>
            public WebServer(params string[] files)
            {
                // A GUID-named folder keeps each test's server data apart from other tests and
                // from earlier runs.
                string data = Path.Combine(Path.GetTempPath(), "headmaster-server-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(data);
                for (int i = 0; i < files.Length; i += 2)
                {
                    File.WriteAllText(Path.Combine(data, files[i]), files[i + 1]);
                }
                // DOTNET_HOST_PATH, when it is set, points to the dotnet host that runs the tests,
                // so the server uses the same runtime; otherwise "dotnet" is resolved from PATH.
                ProcessStartInfo info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                };
                // Arguments in order: the server assembly built next to the test binaries, the
                // port the game connects to, and the seeded data folder.
                info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Server.dll"));
                info.ArgumentList.Add(Game.ServerPort.ToString());
                info.ArgumentList.Add(data);
                ManualResetEventSlim listening = new ManualResetEventSlim();
                _process = new Process { StartInfo = info };
                // Readiness is any stdout line that starts with "listening". This handler only
                // fires because stdout is redirected and BeginOutputReadLine is called after
                // Start.
                _process.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("listening")) listening.Set(); };
                _process.Start();
                _process.BeginOutputReadLine();
                Stopwatch clock = Stopwatch.StartNew();
                // Waits in 50 ms slices so that a crashed process or the 20-second limit is
                // noticed, rather than blocking on the event forever.
                while (!listening.Wait(50))
                {
                    if (_process.HasExited || clock.Elapsed > TimeSpan.FromSeconds(20))
                    {
                        // Cleans up before throwing: a using block never receives an object whose
                        // constructor failed, so nothing else would kill the child process.
                        Dispose();
                        throw new InvalidOperationException("the server stand-in did not start on port " + Game.ServerPort);
                    }
                }
            }

            public void Dispose()
            {
                // Kills the process only while it is alive, and waits for it to exit so the next
                // test's server does not start while this one still holds the port.
                if (!_process.HasExited)
                {
                    _process.Kill();
                    _process.WaitForExit();
                }
                _process.Dispose();
            }
        }

        // Replies are handled during frames: run frames, in real time, until done (bounded).
        static void Until(Func<bool> done)
        {
            // done is checked before the first round, so a condition that already holds costs no
            // frames. Each round sleeps 10 ms to let network I/O progress, then advances five
            // frames, and the test fails after 10 seconds of wall time.
            Stopwatch clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "no reply in time");
                Thread.Sleep(10);
                Commands.Frames(5);
            }
        }

        // What Application.OpenURL printed while the command ran.
        static string Opened(Game game, string command)
        {
            StringWriter output = new StringWriter();
            TextWriter old = Console.Out;
            // Console.Out is process-wide, so it is restored in finally; otherwise a throwing
            // command would leave later output going into this buffer.
            Console.SetOut(output);
            try
            {
                game.Run(command);
            }
            finally
            {
                Console.SetOut(old);
            }
            return output.ToString();
        }

        // Runs the days until the screen shows what is asked for; popups on the way are answered.
        static void Days(Game game, Func<string, bool> done)
        {
            // Each check reads the whole screen dump through Look and passes it to done.
            Assert.True(game.Until(() => done(game.Look()), 100, 0.2f), "not reached");
        }

        static string Prompt(string key, params object[] args)
        {
            // PromptKeys holds composite format strings, and args fill their placeholders in
            // order.
            return string.Format(ConfManager.Instance.PromptKeys[key], args);
        }

        [Fact]
        public void GameInfoAndSponsorNamesComeFromTheServer()
        {
            // game.txt supplies the version 1.1, the update, more and forum links, and an active
            // flag of 0. sponsor.json gives level 2 one sponsor name and level 3 an empty list.
            using (new WebServer(
                "game.txt", "{\"1\":{\"version\":\"1.1\",\"update\":\"http://update.test/\",\"other\":\"http://more.test/\",\"forum\":\"http://forum.test/\",\"active\":0}}",
                "sponsor.json", "{\"2\":[\"青禾印刷厂\"],\"3\":[]}"))
            {
                Game game = new Game();
                // Waits for both effects together: the More button shown on the start panel and
                // the level-2 sponsor taken from the server. This proves that both replies were
                // applied.
                Until(() => game.Look().Contains("StartPanel/MoreButton [shown]") && GameControl.Instance.RandomSponsor(2) == "青禾印刷厂");
                Assert.Contains("OpenURL: http://more.test/", Opened(game, "call StartManager.OnMoreClick"));
                // a level whose list came empty keeps the built-in name
                Assert.Equal("示例开发组", GameControl.Instance.RandomSponsor(3));

                // Once a school is open, the active flag of 0 from game.txt keeps the activation
                // button off the screen.
                game.NewSchool("实验中学");
                // the server turned the activation button off
                Assert.DoesNotContain("ActiveButton", game.Look());
                // The version screen shows the local 1.0.0 beside the server's 1.1.
                string version = game.Run("call HandleControl.OnVersionClick");
                Assert.Contains("VersionControl/NowText \"1.0.0\"", version);
                Assert.Contains("VersionControl/NewText \"1.1\"", version);
                Assert.Contains("OpenURL: http://update.test/", Opened(game, "call VersionControl.OnUpdateClick"));
                Assert.Contains("OpenURL: http://forum.test/", Opened(game, "call HandleControl.OnForumClick"));
            }
        }

        [Fact]
        public void SaveUploadsTheRecordAndTheRankingListsTheKeptRecords()
        {
            // Seeds one existing record so that the newly uploaded school ranks second. Its time
            // field 30512 later appears as "3-5-12".
            using (new WebServer("records.json",
                "[{\"user_key\":\"other-1\",\"name\":\"第一中学\",\"record1\":450,\"record2\":99999,\"record3\":0,\"record4\":0,\"time\":30512,\"version\":\"1.0.0\"}]"))
            {
                Game game = new Game();
                game.NewSchool("实验中学");
                game.Run("call HandleControl.OnSaveClick");
                // RankPrompt is formatted with the school name, place 2 and 0. Its appearance on
                // screen shows that the upload was answered.
                string rank = Prompt("RankPrompt", "实验中学", 2, 0);
                Until(() => game.Look().Contains(rank));

                game.Run("call HandleControl.OnRankClick");
                Until(() => game.Look().Contains("RankText \"" + Prompt("RankShow", 2) + "\""));
                string look = game.Look();
                Assert.Contains("RankItem(Clone)/Child1 \"第一中学\"", look);
                // Child2 shows the school level name and Child4 the time. The seeded school shows
                // 3-5-12 and the new school shows its own 1-7-1.
                Assert.Contains("RankItem(Clone)/Child2 \"市重点高中\"", look);
                Assert.Contains("RankItem(Clone)/Child4 \"3-5-12\"", look);
                // The second list item appears with the suffix #2 in the dump, and its first
                // column reads 2.
                Assert.Contains("RankItem(Clone)#2/Child0 \"2\"", look);
                Assert.Contains("RankItem(Clone)#2/Child1 \"实验中学\"", look);
                Assert.Contains("RankItem(Clone)#2/Child2 \"普通高中\"", look);
                Assert.Contains("RankItem(Clone)#2/Child4 \"1-7-1\"", look);
            }
        }

        [Fact]
        public void WithTheServerDownTheGameStartsAndOnlineScreensTakeTheirFailurePaths()
        {
            // No WebServer is started here, so every request to the port fails.
            Game game = new Game();
            game.NewSchool("实验中学");
            game.Run("call HandleControl.OnSaveClick");
            game.Run("call HandleControl.OnRankClick");
            // With no list received, the rank title is formatted with "--" and the prompt text is
            // shown.
            Until(() => game.Look().Contains("RankText \"" + Prompt("RankShow", "--") + "\""));
            Assert.Contains("RankControl/PromptText [shown]", game.Look());
            game.Run("call RankControl.OnCloseClick");
            // The save upload got no reply, so no rank prompt for the school ever appears.
            Assert.DoesNotContain(Prompt("RankPrompt", "实验中学", 1, 0), game.Look());
            Assert.Equal("示例开发组", GameControl.Instance.RandomSponsor(2));

            // Without server info, the newest version shown equals the local 1.0.0. The update
            // button opens no URL and shows its prompt text instead.
            Assert.Contains("VersionControl/NewText \"1.0.0\"", game.Run("call HandleControl.OnVersionClick"));
            Assert.DoesNotContain("OpenURL", Opened(game, "call VersionControl.OnUpdateClick"));
            Assert.True(StageManager.Instance.GetComponent<HandleControl>().VersionControl.PromptText.gameObject.activeSelf);
            game.Run("call VersionControl.OnCloseClick");
            // After exiting and waiting half a second, the start panel is back, but without the
            // More button, which only appears after a server reply.
            game.Run("call HandleControl.OnExitClick");
            game.Run("wait 0.5");
            string look = game.Look();
            Assert.Contains("GameControl/StartPanel {StartManager}", look);
            Assert.DoesNotContain("MoreButton", look);
        }

        [Fact]
        public void AdsPayEachTiersSponsorMoneyOncePerMonth()
        {
            Game game = new Game();
            game.NewSchool("实验中学");
            SchoolInfo school = StageManager.Instance.SchoolInfo;
            // Sponsor tiers 2 and 3 for the school's current level: the short ad pays tier 2 and
            // the long ad pays tier 3.
            SchoolSponsor small = ConfManager.Instance.SchoolSponsors[school.Level][2];
            SchoolSponsor big = ConfManager.Instance.SchoolSponsors[school.Level][3];
            string level = ConfManager.Instance.SchoolLevels[school.Level].name;

            // the spending warning of the 25th offers the sponsors; the long ad pays tier 3 once one is ready
            game.Enrolment();
            // Confirms the enrolment plan so that the days can run; the spending warning is then
            // awaited from 24 July.
            game.Run("call EnrollControl.OnConfirmClick");
            game.Date(1, 7, 24);
            Days(game, look => look.Contains("PopupPanel/TitleText \"" + ConfManager.Instance.PopupMsgs["ExpendWarn"].title + "\""));
            // The warning's right button opens the sponsor screen. Its text lists both tiers, each
            // with the level name and the amount converted by ValueToCStr.
            Assert.Contains(Prompt("SponsorSelect", level, CommonTool.ValueToCStr(small.money), level, CommonTool.ValueToCStr(big.money)),
                game.Run("click PopupPanel/RightButton"));
            long money = school.Money;
            // The first long-ad click reports SponsorError1 and leaves money unchanged. The second
            // click shows big.prompt and adds exactly big.money.
            Assert.Contains(Prompt("SponsorError1"), game.Run("call SponsorControl.OnBigClick"));
            Assert.Equal(money, school.Money);
            Assert.Contains(string.Format(big.prompt, "示例开发组", CommonTool.ValueToCStr(big.money)), game.Run("call SponsorControl.OnBigClick"));
            Assert.Equal(money + big.money, school.Money);
            game.Run("call SponsorControl.OnCloseClick");
            game.Run("click PopupPanel/MiddleButton");

            // used up for this month: the menu's add button only says so
            Assert.Contains("ContentText \"" + Prompt("DisableSponsor") + "\"", game.Run("call HandleControl.OnAddClick"));
            game.Run("call SponsorControl.OnCloseClick");

            // next month the short ad pays tier 2
            game.Date(1, 7, 31);
            // Crossing into month 8 clears the monthly limit, so the add button opens the ad
            // choice again.
            Days(game, look => look.Contains("MonthText \"8\""));
            game.Run("call HandleControl.OnAddClick");
            // The first short-ad click is not checked. Money is sampled after it, so only the
            // second click's payment of small.money is measured.
            game.Run("call SponsorControl.OnSmaClick");
            money = school.Money;
            Assert.Contains(string.Format(small.prompt, "示例开发组", CommonTool.ValueToCStr(small.money)), game.Run("call SponsorControl.OnSmaClick"));
            Assert.Equal(money + small.money, school.Money);
        }

        [Fact]
        public void BannerShowsWhenASchoolStartsOrLoadsUnpaidAndExitHidesIt()
        {
            Game game = new Game();
            Assert.DoesNotContain("AdsControl/Banner", game.Look());
            game.NewSchool("实验中学");
            Assert.Contains("AdsControl/Banner [shown]", game.Look());
            game.Run("call HandleControl.OnSaveClick");
            // Exit reports the banner with a leading "-". Continuing slot 1 of the saved game
            // reports it again with a leading "+", so an unpaid loaded school shows the banner
            // too.
            Assert.Contains("- AdsControl/Banner [shown]", game.Run("call HandleControl.OnExitClick"));
            game.Run("call StartManager.OnStartClick");
            Assert.Contains("+ AdsControl/Banner [shown]", game.Run("click Slot1/ContinueButton"));
        }

        [Fact]
        public void ActivationRefusesEmptyAndWrongCodesAndUnlocksNothing()
        {
            Game game = new Game();
            game.NewSchool("实验中学");
            string screen = game.Run("call HandleControl.OnActiveClick");
            Assert.Contains("ActiveControl/ActivePanel [shown]", screen);
            // The random key on the panel must equal PayControl's RandomKey.
            Assert.Contains("ActiveControl/RandomText \"" + PayControl.Instance.RandomKey + "\"", screen);
            Assert.Contains("ActiveControl/PromptText \"请输入激活码\"", game.Run("call ActiveControl.OnActiveClick"));
            // An empty input and a wrong code each leave the panel open with an error text, and
            // PayType.All stays unpaid.
            game.Run("type ActiveInput 123456");
            Assert.Contains("ActiveControl/PromptText \"激活码错误\"", game.Run("call ActiveControl.OnActiveClick"));
            Assert.Contains("ActiveControl/ActivePanel [shown]", game.Look());
            Assert.False(PayControl.Instance.IsPay(PayType.All));
        }

        [Fact]
        public void BuyingAndRestoringWaitForAStoreAndTheGameStaysUnpaid()
        {
            Game game = new Game();
            game.NewSchool("实验中学");
            // Reaches the purchase screen through the menu and then the system panel.
            game.Run("call HandleControl.OnMenuClick");
            game.Run("call HandleControl.OnSystemClick");
            game.Run("call HandleControl.OnActive1Click");
            // Buying shows a shade panel, and tapping it reports PayError3. Restoring afterwards
            // leaves both purchase panels and the banner showing, so neither purchase took effect.
            Assert.Contains("Active1Control/ShadePanel [shown]", game.Run("call Active1Control.OnAdvertClick"));
            Assert.Contains("Active1Control/PromptText \"" + Prompt("PayError3") + "\"", game.Run("call Active1Control.OnShadeClick"));
            game.Run("call Active1Control.OnSpRestoreClick");
            string look = game.Look();
            Assert.Contains("Active1Control/AdvertPanel [shown]", look);
            Assert.Contains("Active1Control/SpeedPanel [shown]", look);
            Assert.Contains("AdsControl/Banner [shown]", look);
            Assert.False(PayControl.Instance.IsPay(PayType.Advert) || PayControl.Instance.IsPay(PayType.Speed));
            // Closing the purchase screen brings the system panel back.
            Assert.Contains("+ GameControl/StagePanel/SystemPanel [shown]", game.Run("call Active1Control.OnCloseClick"));
        }

        [Fact]
        public void AppCheckAtStartDoesNotBlockTheGame()
        {
            // the check's own request fails here (its error is logged); the check completes with no packages to look up
            StringWriter log = new StringWriter();
            // The check logs its failed request to Console.Error, so "Error: " in the captured log
            // marks that the request has finished. The stream is restored in finally.
            TextWriter old = Console.Error;
            Console.SetError(log);
            try
            {
                Game game = new Game();
                Until(() => log.ToString().Contains("Error: "));
                // The panel under Canvas stays hidden, and Start still opens the save screen.
                Assert.False(UnityEngine.GameObject.Find("Canvas").transform.Find("HykbPanel").gameObject.activeSelf);
                Assert.Contains("SaveControl", game.Run("call StartManager.OnStartClick"));
            }
            finally
            {
                Console.SetError(old);
            }
        }
    }
}
