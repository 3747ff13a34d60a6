/*
 * Builds the scene in a fixed order. First come the root objects with their control components,
 * then the panels' own managers, then extra named children that are read by child index. It then
 * rewires references so that several fields point at one shared panel, and moves listed fields
 * into their sub-windows. Finally it hides every component's object that has a public Show method,
 * plus every GameObject field of StageManager.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Play
{
    /// <summary>
    /// 场景：按场景文件的顺序建出根对象。空的引用字段由引擎替身的 AddComponent 补成子对象，
    /// 这里只接场景里另外固定的东西：同一个界面被多处引用、加载时隐藏的界面、几处固定的子对象个数。
    /// </summary>
    public static class Scene
    {
        // 存档槽个数（SaveControl.ListPanel 的子对象，第 i 个显示第 i+1 号存档）
        public const int SlotCount = 3;

        public static void Build()
        {
            // 新的场景：还没醒的界面所设的单例先是空的（像刚启动的程序）
            StageManager.Instance = null;
            Active1Control.Instance = null;
            // HykbControl.Awake 找 Canvas/HykbPanel/BackImage/MsgPanel/GotoButton（Find 会补出缺的子对象）
            new GameObject("Canvas");
            new GameObject("HttpService").AddComponent<HttpService>();
            new GameObject("SoundControl").AddComponent<SoundControl>();
            new GameObject("InfoControl").AddComponent<InfoControl>();
            new GameObject("PayControl").AddComponent<PayControl>();
            new GameObject("AdsControl").AddComponent<AdsControl>();
            new GameObject("AppControl").AddComponent<AppControl>();
            GameControl game = new GameObject("GameControl").AddComponent<GameControl>();

            // 首界面：存档列表的每一行按子对象序号读取
            StartManager start = game.StartPanel.AddComponent<StartManager>();
            GameObject list = start.SaveControl.ListPanel;
            for (int i = 1; i <= SlotCount; i++)
            {
                // Children only calls Find and discards the result, so it relies on Find adding
                // any missing child. The order of the names sets the order of those calls, and the
                // slot rows are read by child index.
                Children(list.transform.Find("Slot" + i), "NameText", "DateText", "EmptyText",
                    "ContinueButton", "ReopenButton", "DeleteButton", "CreateButton");
            }
            Children(start.SaveControl.AutoPanel.transform, "EmptyText", "NameText", "DateText", "ContinueButton");

            game.CreatePanel.AddComponent<CreateManager>();

            // 游戏界面加载时隐藏：StageManager.Awake 要在 GameControl.Awake 之后、第一次显示时才运行
            GameObject stage = game.StagePanel;
            stage.SetActive(false);
            StageManager manager = stage.AddComponent<StageManager>();
            HandleControl handle = stage.AddComponent<HandleControl>();
            stage.AddComponent<ImageControl>();
            // 事件处理器在 StageManager.Awake 里才 GetComponent 的界面，先放上组件，好接下面的字段和页签
            manager.EnrollPanel.AddComponent<EnrollControl>();
            Tabs(manager.ScorePanel.AddComponent<ScoreControl>().UpPanel);
            Tabs(handle.ScourseControl.UpPanel);

            // 同一个界面：菜单打开的和事件打开的是同一个
            manager.TstatePanel = Share(manager.TstatePanel, handle.TstateControl.gameObject);
            manager.SstatePanel = Share(manager.SstatePanel, handle.SstateControl.gameObject);
            manager.HdetailPanel = Share(manager.HdetailPanel, handle.HdetailControl.gameObject);
            manager.BudgetPanel = Share(manager.BudgetPanel, handle.BudgetControl.gameObject);
            manager.SponsorPanel = Share(manager.SponsorPanel, handle.SponsorControl.gameObject);
            // 音乐、音效的开关按钮在设置界面里
            SoundControl sound = SoundControl.Instance;
            // Reparenting puts the four sound buttons under SetupControl, so they show and hide
            // with that window.
            foreach (GameObject button in new[] { sound.EffctOpenBtn, sound.EffctCloseBtn, sound.MusicOpenBtn, sound.MusicCloseBtn })
            {
                button.transform.SetParent(handle.SetupControl.transform);
            }
            // Any public field of one of these types, on any component, is redirected to the
            // instance listed here.
            Dictionary<Type, Component> shared = new Dictionary<Type, Component>
            {
                { typeof(HstateControl), handle.HstateControl },
                { typeof(TstateControl), handle.TstateControl },
                { typeof(BudgetControl), handle.BudgetControl },
                { typeof(PromptControl), manager.PromptPanel.GetComponent<PromptControl>() },
            };
            // 提示框的按钮在场景里是隐藏的，SetButton 才显示用到的那几个
            ((PromptControl)shared[typeof(PromptControl)]).Hide();
            // Collect includes inactive objects. The list is fixed before the loop, so reparenting
            // below cannot change what is visited.
            List<MonoBehaviour> all = new List<MonoBehaviour>();
            foreach (GameObject root in Host.Roots)
            {
                Collect(root.transform, all);
            }
            foreach (MonoBehaviour mb in all)
            {
                // 子窗口里的控件放进子窗口
                foreach (string[] g in Groups)
                {
                    if (mb.GetType().Name == g[0])
                    {
                        // Example: for SaveControl, NContentText, NCancelButton and NConfirmButton
                        // move under NextPanel.
                        for (int i = 2; i < g.Length; i++)
                        {
                            Of(mb, g[i]).SetParent(Of(mb, g[1]));
                        }
                    }
                }
                foreach (FieldInfo f in mb.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    // Rewires only fields that still hold their own instance; the spare panel is
                    // hidden before the field is reassigned.
                    if (shared.TryGetValue(f.FieldType, out Component one) && f.GetValue(mb) != one)
                    {
                        Share(((Component)f.GetValue(mb)).gameObject, one.gameObject);
                        f.SetValue(mb, one);
                    }
                }
                // 加载时隐藏的窗口：菜单和事件用 Show 打开它们
                if (Array.Exists(mb.GetType().GetMethods(), m => m.Name == "Show"))
                {
                    // GetMethods() lists public methods, so any component with a public Show hides
                    // its own GameObject, including shared panels reached through several fields.
                    mb.gameObject.SetActive(false);
                }
            }
            // Runs after the loop: every GameObject-typed public field of StageManager, which now
            // points at the shared panels, is hidden.
            foreach (FieldInfo f in typeof(StageManager).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.FieldType == typeof(GameObject))
                {
                    ((GameObject)f.GetValue(manager)).SetActive(false);
                }
            }
        }

        // 界面组件的子窗口：{ 组件, 子窗口字段, 放在子窗口里的字段… }
        static readonly string[][] Groups =
        {
            new[] { "SaveControl", "NextPanel", "NContentText", "NCancelButton", "NConfirmButton" },
            new[] { "SaveControl", "WarnPanel", "WContentText", "WConfirmButton" },
            new[] { "HbuildControl", "ExpendPanel", "ELevelDrop", "ECostText", "EPromptText", "EConfirmButton", "ECancelButton" },
            new[] { "HbuildControl", "CreatePanel", "CLevelDrop", "CCostText", "CPromptText", "CTitleText", "CAreaText", "CCountInput", "CConfirmButton", "CCancelButton" },
            new[] { "HdetailControl", "UpgradePanel", "KindDrop", "LevelDrop", "CountInput", "CountText", "CostText", "PromptText", "ConfirmButton", "CancelButton" },
            new[] { "TdetailControl", "UpgradePanel", "CountInput", "TitleText", "TotalText", "NowText", "CountText", "PromptText", "ConfirmButton", "CancelButton" },
            new[] { "SetupControl", "SpeedPanel", "NorSpeedBtn", "AddSpeedBtn" },
            new[] { "ActiveControl", "ActivePanel", "ActiveInput" },
        };

        static Transform Of(MonoBehaviour mb, string field)
        {
            // The field must exist and be public; its value is either a GameObject or a Component.
            object v = mb.GetType().GetField(field).GetValue(mb);
            return v is GameObject o ? o.transform : ((Component)v).transform;
        }

        // 补出的多余界面不再用：隐藏它，返回场景里共用的那一个
        static GameObject Share(GameObject spare, GameObject one)
        {
            // When spare and one are the same object, nothing is hidden.
            if (spare != one)
            {
                spare.SetActive(false);
            }
            return one;
        }

        static void Children(Transform parent, params string[] names)
        {
            foreach (string name in names)
            {
                parent.Find(name);
            }
        }

        // 年级页签：UpPanel 的第 0 个子对象下 0、1、2 号页签对应 3、2、1 年级
        static void Tabs(GameObject up)
        {
            // Finds TabPanel under UpPanel and calls Find for Tab0 to Tab2, in that order.
            Children(up.transform.Find("TabPanel"), "Tab0", "Tab1", "Tab2");
        }

        static void Collect(Transform t, List<MonoBehaviour> all)
        {
            // Pre-order over the whole tree, inactive objects included, unlike the listing in
            // Commands.
            all.AddRange(t.gameObject.GetComponents<MonoBehaviour>());
            for (int i = 0; i < t.childCount; i++)
            {
                Collect(t.GetChild(i), all);
            }
        }
    }
}
