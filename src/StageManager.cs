/*
 * Runs the in-game school stage. Awake builds the shared TimeManager, SchoolInfo, EventManager and
 * EventProducer, subscribes to their change events, and registers named triggers and handlers,
 * passing the UI panels to the handlers. Each frame, Update calls TimeManager and EventManager.
 * Day changes drive EventProducer, refresh the clock and may autosave, while school callbacks
 * refresh ShowControl or queue level events. A game starts through StartNew or StartOld, which
 * initialise the shared objects, refresh the display and pick the Guide, Work or Init state;
 * SaveData packs those same objects into the table that StartOld reads back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;
using HeadMaster.Data;
using HeadMaster.Event;
using HeadMaster.Conf;
using HeadMaster.Base;

public class StageManager : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake, so it holds the most recently awakened StageManager; it is null until
    /// some StageManager has run Awake.
    /// </summary>
    public static StageManager Instance;

    //ページ
    public Text AuthorText;
    public GameObject PopupPanel;
    public GameObject EnrollPanel;
    public GameObject CoursePanel;
    public GameObject ScorePanel;
    public GameObject AdmitPanel;
    public GameObject OverPanel;
    public GameObject PromptPanel;
    public GameObject BudgetPanel;
    public GameObject TstatePanel;
    public GameObject SstatePanel;
    public GameObject HdetailPanel;
    public GameObject SheetPanel;
    public GameObject LoanPanel;
    public GameObject SeekPanel;
    public GameObject SponsorPanel;

	public ShowControl ShowControl;
	public GuideControl GuideControl;
    
    //ステータス
    private StageState _state;
    /// <summary>
    /// Setting the same value again is ignored, so OnStateChange fires only on a real transition,
    /// for example Guide to Work, and never for a repeated Work.
    /// </summary>
    public StageState State {
        get {
            return _state;
        }
        set {
            if(_state != value){
                _state = value;
                if(OnStateChange != null){
                    OnStateChange();
                }
            }
        }
    }
    /// <summary>
    /// Raised from the State setter after _state has already been updated, so subscribers that read
    /// State see the new value.
    /// </summary>
    public event UnityAction OnStateChange;
    
    //プロパティ
    private SchoolInfo _school_info;
    public SchoolInfo SchoolInfo {
        get {
            return _school_info;
        }
    }
    private TimeManager _time_manager;
    public TimeManager TimeManager {
        get {
            return _time_manager;
        }
    }
    private EventManager _event_manager;
    public EventManager EventManager {
        get {
            return _event_manager;
        }
    }
    private EventProducer _event_producer;
    public EventProducer EventProducer {
        get {
            return _event_producer;
        }
    }

    public float PopupInter = 0.5f;
    public float DayLength = 1f;

    void Awake(){
        Instance = this;

        // Writes the field directly rather than the property, so no OnStateChange notification
        // goes out for the initial Init state.
        _state = StageState.Init;

        //システム初期化
        _event_producer = new EventProducer(this);
        // The producer and manager are created before the time manager and school, and every
        // trigger and handler below receives these same instances.
        _event_manager = new EventManager(this);
        // Real seconds per game day are the base DayLength divided by the current game speed; with
        // DayLength 1 and GameSpeed 2, each day lasts 0.5. GameControl.Instance must already exist
        // when this Awake runs.
        _time_manager = new TimeManager(this, DayLength / GameControl.Instance.GameSpeed);
        // SchoolInfo is handed the time manager, so the time manager has to be constructed first.
        _school_info = new SchoolInfo(_time_manager);
        //時間
        _time_manager.OnDayChange += OnDayChange;
        _time_manager.OnMonthChange += OnMonthChange;
        //学校
        _school_info.OnNameChange += OnNameChange;
        _school_info.OnMoneyChange += OnSchoolMoneyChange;
        _school_info.OnLevelChange += OnSchoolLevelChange;
        _school_info.OnPrestigeChange += OnSchoolPrestigeChange;
        _school_info.TeacherInfo.OnEmployStop += OnEmployStop;
        _school_info.PolicyInfo.OnPolicyStop += OnPolicyStop;
        _school_info.TeacherInfo.OnTeacherPrompt += OnTeacherPrompt;
        _school_info.TeacherInfo.OnCountChange += OnTeacherCountChange;
        _school_info.StudentInfo.OnCountChange += OnStudentCountChange;
        _school_info.HardwareInfo.OnHardwarePrompt += OnHardwarePrompt;
        
        //トリガ
        //入学シーズン前半
        _event_producer.RegisterTrigger("Enroll", new EnrollTrigger(_school_info, _event_manager));
        //就職シーズン前半
        _event_producer.RegisterTrigger("IntiEmploy", new IntiEmployTrigger(_school_info, _event_manager));
        // Every trigger shares the one SchoolInfo and EventManager, so the events it produces land
        // on the manager that Update drives each frame.
        _event_producer.RegisterTrigger("HeadEmploy", new HeadEmployTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("SelfEmploy", new SelfEmployTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("TrainEmploy", new TrainEmployTrigger(_school_info, _event_manager));
        //一般指導の開始
        _event_producer.RegisterTrigger("FirstTeach", new FirstTeachTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("SecondTeach", new SecondTeachTrigger(_school_info, _event_manager));
        // TeacherRetire and BuildAging are registered both as producer triggers and, further down,
        // as manager handler names.
        _event_producer.RegisterTrigger("TeacherRetire", new TeacherRetireTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("BuildAging", new BuildAgingTrigger(_school_info, _event_manager));
        //転校シーズン
        _event_producer.RegisterTrigger("FirstTransfer", new FirstTransferTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("SecondTransfer", new SecondTransferTrigger(_school_info, _event_manager));
        //高入シーズン
        _event_producer.RegisterTrigger("HighTestBegin", new HighTestBeginTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("HighTestEnd", new HighTestEndTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("HighTestScore", new HighTestScoreTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("HighTestResult", new HighTestResultTrigger(_school_info, _event_manager));
        //活動シーズン
        _event_producer.RegisterTrigger("ActiveDeal", new ActiveDealTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("ContestFinal", new ContestFinalTrigger(_school_info, _event_manager));
        //相談シーズン
        _event_producer.RegisterTrigger("FixedSponsor", new FixedSponsorTrigger(_school_info, _event_manager));
        //その他
        _event_producer.RegisterTrigger("MedalIssue", new MedalIssueTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("StoryAppear", new StoryAppearTrigger(_school_info, _event_manager));
        //出費シーズン
        _event_producer.RegisterTrigger("ExpendAdd", new ExpendAddTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("ExpendWarn", new ExpendWarnTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("ExpendPay", new ExpendPayTrigger(_school_info, _event_manager));
        _event_producer.RegisterTrigger("ThingCalc", new ThingCalcTrigger(_school_info, _event_manager));
        //成績シーズン
        _event_producer.RegisterTrigger("Examine", new ExamineTrigger(_school_info, _event_manager));
        
        //イベント
        //学校レベル
        _event_manager.RegisterHandler("LevelUp", new LevelUpHandler(PopupPanel, _school_info, _event_manager));
        // LevelUp and LevelDown are the names that OnSchoolLevelChange assigns, so these keys and
        // those strings must stay identical.
        _event_manager.RegisterHandler("LevelDown", new LevelDownHandler(PopupPanel, _school_info, _event_manager));
        //入学シーズン
        _event_manager.RegisterHandler("EnrollStart", new EnrollStartHandler(PopupPanel, _school_info, _event_manager, EnrollPanel));
        _event_manager.RegisterHandler("EnrollWork", new EnrollWorkHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("EnrollStop", new EnrollStopHandler(PopupPanel, _school_info, _event_manager));
        //就職シーズン
        _event_manager.RegisterHandler("IntiEmployStart", new IntiEmployStartHandler(PopupPanel, _school_info, _event_manager));
        // Each Work handler in the employ groups also gets TstatePanel, while the Start and Stop
        // handlers get only the popup.
        _event_manager.RegisterHandler("IntiEmployWork", new IntiEmployWorkHandler(PopupPanel, _school_info, _event_manager, TstatePanel));
        _event_manager.RegisterHandler("IntiEmployStop", new IntiEmployStopHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("HeadEmployStart", new HeadEmployStartHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("HeadEmployWork", new HeadEmployWorkHandler(PopupPanel, _school_info, _event_manager, TstatePanel));
        _event_manager.RegisterHandler("HeadEmployStop", new HeadEmployStopHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("SelfEmployStart", new SelfEmployStartHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("SelfEmployWork", new SelfEmployWorkHandler(PopupPanel, _school_info, _event_manager, TstatePanel));
        _event_manager.RegisterHandler("SelfEmployStop", new SelfEmployStopHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("TrainEmployStart", new TrainEmployStartHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("TrainEmployWork", new TrainEmployWorkHandler(PopupPanel, _school_info, _event_manager, TstatePanel));
        _event_manager.RegisterHandler("TrainEmployStop", new TrainEmployStopHandler(PopupPanel, _school_info, _event_manager));
        //一般指導
        _event_manager.RegisterHandler("FirstTeachStart", new FirstTeachStartHandler(PopupPanel, _school_info, _event_manager, CoursePanel));
        _event_manager.RegisterHandler("FirstTeachStop", new FirstTeachStopHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("SecondTeachStart", new SecondTeachStartHandler(PopupPanel, _school_info, _event_manager, CoursePanel));
        _event_manager.RegisterHandler("SecondTeachStop", new SecondTeachStopHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("TeacherRecom", new TeacherRecomHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("TeacherRetire", new TeacherRetireHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("BuildAging", new BuildAgingHandler(PopupPanel, _school_info, _event_manager, HdetailPanel));
        //物攻加工
        _event_manager.RegisterHandler("ThingAppear", new ThingAppearHandler(PopupPanel, _school_info, _event_manager, BudgetPanel, TstatePanel));
        _event_manager.RegisterHandler("ThingResult", new ThingResultHandler(PopupPanel, _school_info, _event_manager));
        //個別指導
        _event_manager.RegisterHandler("StudyUpWork", new StudyUpWorkHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("StudyDownWork", new StudyDownWorkHandler(PopupPanel, _school_info, _event_manager));
        //転校シーズン
        _event_manager.RegisterHandler("FirstTransferIn", new FirstTransferInHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("FirstTransferOut", new FirstTransferOutHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("SecondTransferIn", new SecondTransferInHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("SecondTransferOut", new SecondTransferOutHandler(PopupPanel, _school_info, _event_manager, LoanPanel));
        //高入シーズン
        _event_manager.RegisterHandler("HighTestBegin", new HighTestBeginHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("HighTestEnd", new HighTestEndHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("HighTestScore", new HighTestScoreHandler(PopupPanel, _school_info, _event_manager, ScorePanel));
        _event_manager.RegisterHandler("HighTestResult", new HighTestResultHandler(PopupPanel, _school_info, _event_manager, AdmitPanel));
        _event_manager.RegisterHandler("HighTestFirst", new HighTestFirstHandler(PopupPanel, _school_info, _event_manager, BudgetPanel));
        _event_manager.RegisterHandler("HighTestElite", new HighTestEliteHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("HighTestBonus", new HighTestBonusHandler(PopupPanel, _school_info, _event_manager, BudgetPanel));
        _event_manager.RegisterHandler("HighTestSpread", new HighTestSpreadHandler(PopupPanel, _school_info, _event_manager, BudgetPanel));
        //運動シーズン
        _event_manager.RegisterHandler("OrganBonus", new OrganBonusHandler(PopupPanel, _school_info, _event_manager));
        //活動シーズン
        _event_manager.RegisterHandler("ActiveAsk", new ActiveAskHandler(PopupPanel, _school_info, _event_manager, BudgetPanel, SstatePanel));
        _event_manager.RegisterHandler("ActiveHold", new ActiveHoldHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("ContestBegin", new ContestBeginHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("ContestEnd", new ContestEndHandler(PopupPanel, _school_info, _event_manager));
        //相談シーズン
        _event_manager.RegisterHandler("FixedSponsor", new FixedSponsorHandler(PopupPanel, _school_info, _event_manager));
        //その他
        _event_manager.RegisterHandler("MedalIssue", new MedalIssueHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("StoryAppear", new StoryAppearHandler(PopupPanel, _school_info, _event_manager));
        //修繕シーズン
        _event_manager.RegisterHandler("ExpendAdd", new ExpendAddHandler(PopupPanel, _school_info, _event_manager));
        _event_manager.RegisterHandler("ExpendWarn", new ExpendWarnHandler(PopupPanel, _school_info, _event_manager, BudgetPanel, SponsorPanel));
        // ExpendPay receives four extra panels: SheetPanel, OverPanel, LoanPanel and SeekPanel.
        _event_manager.RegisterHandler("ExpendPay", new ExpendPayHandler(PopupPanel, _school_info, _event_manager, SheetPanel, OverPanel, LoanPanel, SeekPanel));
        //成績シーズン
        _event_manager.RegisterHandler("Examine", new ExamineHandler(PopupPanel, _school_info, _event_manager, ScorePanel));
        _event_manager.RegisterHandler("ExamineBonus", new ExamineBonusHandler(PopupPanel, _school_info, _event_manager, BudgetPanel));
	}

	/// <summary>
	/// TimeManager.Work runs before EventManager.Work in each frame, so any event appended by a day
	/// or level callback during the first call is already queued when the second call runs.
	/// </summary>
	void Update(){
		_time_manager.Work();
		_event_manager.Work();
	}
    //日イベント
    private void OnDayChange(){
        // The day's triggers run before the clock display is refreshed and before any autosave in
        // this same callback.
        _event_producer.Work();
        ShowControl.RefreshTime(_time_manager.CurrentYear, _time_manager.CurrentMonth, _time_manager.CurrentDay);
        // Autosaves on the first day of each month, and only when the player has AutoSave turned
        // on.
        if(_time_manager.CurrentDay == 1 && GameControl.Instance.AutoSave){
            SaveData(true);
        }
    }
    //月イベント
    private void OnMonthChange(){}
    //学校ネームイベント
    private void OnNameChange(string value){
        ShowControl.RefreshName(value);
    }
    //学校資金イベント
    private void OnSchoolMoneyChange(long value){
        ShowControl.RefreshMoney(value);
    }
    //学校レベルイベント
    private void OnSchoolLevelChange(int value){
        // The parameter value is the level before the change. new_level holds the current level read
        // back from SchoolInfo.
        int new_level = _school_info.Level;
        //イベント
        EventInfo evt = _event_manager.AllocEvent();
        // The handler receives both levels; for example, a change from 3 to 4 stores old_level 3
        // and new_level 4.
        evt._args["old_level"] = value;
        evt._args["new_level"] = new_level;
        // Only a strictly higher level yields LevelUp; any other result, including an equal level,
        // takes the else branch and appends LevelDown.
        if(new_level > value){
            evt._name = "LevelUp";
        }else{
            evt._name = "LevelDown";
        }
        _event_manager.AppendEvent(evt);
        // Refreshes the school display with the current prestige, the same value that
        // OnSchoolPrestigeChange would pass.
        ShowControl.RefreshSchool(_school_info.Prestige);
    }
    //学校プレスティージイベント
    private void OnSchoolPrestigeChange(int value){
        ShowControl.RefreshSchool(value);
    }
    //教師人数変化
    private void OnTeacherCountChange(int value){
        ShowControl.RefreshTeacher(value);
    }
    //生徒人数変化
    private void OnStudentCountChange(int value){
        ShowControl.RefreshStudent(value);
    }
    //教師提示
    private void OnTeacherPrompt(string info){
        ShowControl.AppendPrompt(info, 1);
    }
    //備品提示
    private void OnHardwarePrompt(string info){
        ShowControl.AppendPrompt(info, 1);
    }
    //募集止イベント
    private void OnEmployStop(int value){
        // Forwards the stopped employ value to the producer's StopEmploy.
        _event_producer.StopEmploy(value);
    }
    //政策終了イベント
    private void OnPolicyStop(int value){
        // The value carried by the stop event is used directly as the argument to DelPolicy.
        _school_info.PolicyInfo.DelPolicy(value);
    }
    
    //セーブ保存
    public void RefreshSet(){
        // Recomputes day length with the same formula as Awake, so a change to GameSpeed takes
        // effect without rebuilding the time manager.
        _time_manager.Set(DayLength / GameControl.Instance.GameSpeed);
    }
    public void SaveData(bool is_auto = false){
        // The keys school, eventmgr, eventpdr, year, month and day are the ones StartOld reads
        // back, so both methods must change together.
        Hashtable table = new Hashtable();
        //学校
        table["school"] = _school_info.Pack();
        //イベントマネージャ
        table["eventmgr"] = _event_manager.Pack();
        //イベントプロデューサー
        table["eventpdr"] = _event_producer.Pack();
        //日付
        table["year"] = _time_manager.CurrentYear;
        table["month"] = _time_manager.CurrentMonth;
        table["day"] = _time_manager.CurrentDay;

        //保存
        if(is_auto){
            GameControl.Instance.DataManager.SaveAuto(MiniJson.jsonEncode(table));
        }else{
            GameControl.Instance.DataManager.Save(MiniJson.jsonEncode(table));
        }
    }
    //既存開始
    public void StartOld(SaveItem data, Hashtable table){
        //初期化
        if(table.ContainsKey("year") && table.ContainsKey("month") && table.ContainsKey("day")){
            // Each date value is turned into text and then parsed with int.Parse, so a value that
            // is not integer text throws here.
            _time_manager.Init(int.Parse(table["year"].ToString()), int.Parse(table["month"].ToString()), int.Parse(table["day"].ToString()));
        }else{
            // If any one of the three date keys is missing, the date stored in the SaveItem is
            // used instead.
            _time_manager.Init(data.Year, data.Month, data.Day);
        }
        // The school, event manager and producer are restored from their packed sub-tables in the
        // same order in which Awake created their dependencies.
        _school_info.Init(table["school"] as Hashtable);
        _event_manager.Init(table["eventmgr"] as Hashtable);
        _event_producer.Init(table["eventpdr"] as Hashtable);

        //校庭計算
        int area_init = ConfManager.Instance.SchoolParams["AreaInit"];
        // Tops the school area up to the configured starting area; with AreaInit 100 and a saved
        // Area of 60, it adds 40, and an area at or above AreaInit is left as is.
        if(area_init > _school_info.Area){
            _school_info.IncreaseArea(area_init - _school_info.Area);
        }

        //フロント更新
        ShowControl.ResetPrompt();
        ShowControl.RefreshName(data.Name);
        ShowControl.RefreshTime(data.Year, data.Month, data.Day);
        ShowControl.RefreshMoney(_school_info.Money);
        ShowControl.RefreshSchool(_school_info.Prestige);
        ShowControl.RefreshTeacher(_school_info.TeacherInfo.TotalCount);
        ShowControl.RefreshStudent(_school_info.StudentInfo.TotalCount1);

        //状態
        if(!_school_info.Break){
            if(!_school_info.Guide){
                OverPanel.SetActive(false);
                State = StageState.Guide;
                GuideControl.Show(OnGuideCompleted);
            }else{
                OverPanel.SetActive(false);
                State = StageState.Work;
            }
        }else{
            OverPanel.GetComponent<OverControl>().Show();
            State = StageState.Init;
        }
        //広告
        ShowBannerAd();
    }
    //新規開始
    public void StartNew(string name){
        // Every new game starts on day 1 of month 7 of year 1.
        int year = 1;
        int month = 7;
        int day = 1;
        _time_manager.Init(year, month, day);
        _school_info.Init(name);
        // Reset, not Init, clears the event queue and the producer, so nothing from a previous
        // session carries over.
        _event_manager.Reset();
        _event_producer.Reset();

        //フロント更新
        ShowControl.ResetPrompt();
        ShowControl.RefreshName(name);
        ShowControl.RefreshTime(year, month, day);
        ShowControl.RefreshMoney(_school_info.Money);
        ShowControl.RefreshSchool(_school_info.Prestige);
        ShowControl.RefreshTeacher(_school_info.TeacherInfo.TotalCount);
        ShowControl.RefreshStudent(_school_info.StudentInfo.TotalCount1);
        OverPanel.SetActive(false);

        // A new game always begins in Guide; starting money, area and the first producer run come
        // only from OnGuideCompleted.
        State = StageState.Guide;
        GuideControl.Show(OnGuideCompleted);
    }
    //ガイド終了
    private void OnGuideCompleted(){
        // Marking Guide true keeps StartOld from replaying the guide when this save is loaded.
        _school_info.Guide = true;
        _school_info.IncreaseMoney(ConfManager.Instance.SchoolParams["MoneyInit"]);
        _school_info.IncreaseArea(ConfManager.Instance.SchoolParams["AreaInit"]);
        _school_info.CalcPrestige();
        // Runs the producer once, so the current day's triggers fire right away instead of waiting
        // for the next day change.
        _event_producer.Work();
        State = StageState.Work;
        //広告
        ShowBannerAd();
    }
    //広告
    private void ShowBannerAd(){
        // The banner appears only if the Advert purchase has not been made, and the author text is
        // hidden before it is shown.
        if(!PayControl.Instance.IsPay(PayType.Advert)){
            ShowControl.HideAuthor();
            AdsControl.Instance.ShowBanner();
        }
    }
}
