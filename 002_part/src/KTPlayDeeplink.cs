/*
 * Runs a multi-step attempt to open a KTPlay deeplink and reports its progress through an
 * OpeningProcess state machine that observers follow via its Changed event. Open checks that the
 * game id is mapped and that the environment is supported. It then instantiates the KTPlay object
 * if the manager has none, optionally logs in to the leaderboard, waits until KTPlay is enabled,
 * and asks the manager to open the deeplink. Later steps are driven by callbacks and by the
 * manager's NowAvailableChanged and NowKTPlayShowingChanged events, each guarded by the current
 * stage. A successful run goes from Processing to InsideKTPlay when the KTPlay view appears, then
 * to Ready when it closes.
 */
using Leaderboards;
using System;
using UnityEngine;

public class KTPlayDeeplink
{
    /// <summary>
    /// No OpeningProcess transition accepts Failed or Ready as a starting status, so a process that
    /// reaches either stays there.
    /// </summary>
    public enum OpeningStatus
    {
        None,
        Processing,
        Failed,
        InsideKTPlay,
        Ready
    }

    /// <summary>
    /// A stage only means something while Status is Processing, which is why IsProcessing checks
    /// both.
    /// </summary>
    public enum ProcessingStage
    {
        None,

        CheckingRequest,
        LoggingIn,
        Instatiating,
        WaitingKTPlayAvailable,
        Finishing,
    }

    public enum FailedReason
    {
        None,

        InvalidEnviroment,
        NowKTPlayShowing,
        UserDontWantToLogin,
        ForceQuit,
    }

    public interface IDeeplinkOptions
    {
        string GetGameDeeplinkID();
    }
    
    /// <summary>
    /// With setId 12 the id is "SetDiscussion_12", and that string must be a key in
    /// manager.GameDeepLinkToKTplayID or Open throws.
    /// </summary>
    public class SetDiscussionOptions : IDeeplinkOptions
    {
        private string gameDeeplinkID;

        public SetDiscussionOptions(int setId)
        {
            gameDeeplinkID = "SetDiscussion_" + setId;
        }

        public string GetGameDeeplinkID()
        {
            return gameDeeplinkID;
        }
    }

    /// <summary>
    /// Each transition first checks the current status and throws if the call is out of order, then
    /// logs and raises Changed.
    /// </summary>
    public class OpeningProcess
    {
        /// <summary>
        /// The empty default handler lets Changed(this) be invoked without a null check.
        /// </summary>
        public event Action<OpeningProcess> Changed = (OpeningProcess a) => { };

        public OpeningProcess()
        {
            Status = OpeningStatus.None;
            Failure = FailedReason.None;
            Stage = ProcessingStage.None;
        }

        public OpeningStatus Status { get; private set; }
        public FailedReason Failure { get; private set; }
        public ProcessingStage Stage { get; private set; }

        /// <summary>
        /// Accepted from None or Processing, so the same call both starts a process and moves it
        /// between stages; calling it after Failed, InsideKTPlay or Ready throws.
        /// </summary>
        public void SetStage(ProcessingStage stage)
        {
            if (Status != OpeningStatus.None && Status != OpeningStatus.Processing)
            {
                throw new Exception("Unexpected status: " + this.ToString());
            }

            Status = OpeningStatus.Processing;
            Stage = stage;

            KTPlayManager.Log(this.ToString(), false);
            Changed(this);
        }

        public bool IsProcessing(ProcessingStage stage)
        {
            if (Status != OpeningStatus.Processing)
            {
                return false;
            }

            return Stage == stage;
        }

        /// <summary>
        /// Failure stays None unless this is called while Processing.
        /// </summary>
        public void Fail(FailedReason failure)
        {
            if (Status != OpeningStatus.Processing)
            {
                throw new Exception("Unexpected status: " + this.ToString());
            }

            Status = OpeningStatus.Failed;
            Failure = failure;

            KTPlayManager.Log(this.ToString(), false);
            Changed(this);
        }

        /// <summary>
        /// Stage keeps its last value here, normally Finishing.
        /// </summary>
        public void SetInsideKTplay()
        {
            if (Status != OpeningStatus.Processing)
            {
                throw new Exception("Unexpected status: " + this.ToString());
            }

            Status = OpeningStatus.InsideKTPlay;

            KTPlayManager.Log(this.ToString(), false);
            Changed(this);
        }

        public void SetReady()
        {
            if (Status != OpeningStatus.InsideKTPlay)
            {
                throw new Exception("Unexpected status: " + this.ToString());
            }

            Status = OpeningStatus.Ready;

            KTPlayManager.Log(this.ToString(), false);
            Changed(this);
        }

        public override string ToString()
        {
            return string.Format("{0} [Status: {1}; Failure: {2}; Processing: {3}]",
                this.GetType(),
                this.Status,
                this.Failure,
                this.Stage);
        }
    }


    /// <summary>
    /// A new instance replaces this on each Open, so callers holding an older process only see that
    /// older one's final state.
    /// </summary>
    private OpeningProcess currentProcess;
    /// <summary>
    /// Set in Open after the environment check and read later by Finish.
    /// </summary>
    private string ktplayDeeplinkID;
    private IKTPlayManager manager;

    public KTPlayDeeplink(IKTPlayManager manager)
    {
        this.currentProcess = new OpeningProcess();
        this.manager = manager;
        // These events resume the waiting and finishing stages when the manager's state changes.
        this.manager.NowAvailableChanged += OnNowAvailableChanged;
        this.manager.NowKTPlayShowingChanged += OnNowShowingChanged;
    }

    /// <summary>
    /// Throws while a process is running; the returned process may already be Failed, or may have
    /// reached Finishing synchronously when every check passes at once.
    /// </summary>
    public OpeningProcess Open<T>(T options) where T : IDeeplinkOptions
    {
        if (currentProcess.Status == OpeningStatus.Processing)
        {
            throw new Exception("Failed to start open deeplink process because it's already in progress: " + currentProcess.ToString());
        }

        var gameDeeplinkID = options.GetGameDeeplinkID();

        // Checked before the new process starts, so an unknown id leaves no process Processing.
        if (!manager.GameDeepLinkToKTplayID.ContainsKey(gameDeeplinkID))
        {
            throw new Exception("Deeplink not found. Check config: " + gameDeeplinkID);
        }

        currentProcess = new OpeningProcess();
        currentProcess.SetStage(ProcessingStage.CheckingRequest);

        // Fail is only legal while Processing, hence the SetStage call just before.
        if (!manager.SupportedEnviroment)
        {
            currentProcess.Fail(FailedReason.InvalidEnviroment);
            return currentProcess;
        }

        this.ktplayDeeplinkID = manager.GameDeepLinkToKTplayID[gameDeeplinkID];

        // An existing object skips the Instatiating stage and goes straight to login.
        if (manager.ObjectInstantiated)
        {
            LoginLeaderboard();
        }
        else
        {
            Instantiate();
        }

        return currentProcess;
    }

    /// <summary>
    /// Only a Processing run is failed; a run already inside KTPlay is left alone, and pending
    /// callbacks then find IsProcessing false and stop.
    /// </summary>
    public void ForceQuit()
    {
        if (currentProcess.Status == OpeningStatus.Processing)
        {
            currentProcess.Fail(FailedReason.ForceQuit);
        }
    }

    private void Instantiate()
    {
        currentProcess.SetStage(ProcessingStage.Instatiating);

        var ktplayStarter = manager.InstantiateKTP();
        ktplayStarter.Init();
        // The stage check ignores a start that completes after ForceQuit.
        ktplayStarter.Complete += () => { if (currentProcess.IsProcessing(ProcessingStage.Instatiating)) LoginLeaderboard(); };
        ktplayStarter.gameObject.SetActive(true);
    }

    private void LoginLeaderboard()
    {
        currentProcess.SetStage(ProcessingStage.LoggingIn);

        // The login UI is shown only when the user is not authenticated and a login view exists;
        // otherwise the flow continues immediately.
        if (!LeaderboardService.Instance.IsAuthenticated && LeaderboardService.Instance.GameCenterHasLoginView)
        {
            // The stage check ignores a login that closes after ForceQuit.
            LeaderboardService.Instance.AuthenticateWithUI(() => { if (currentProcess.IsProcessing(ProcessingStage.LoggingIn)) WaitAvailableSDK(); });
        }
        else
        {
            WaitAvailableSDK();
        }
    }

    private void WaitAvailableSDK()
    {
        // Repeats the login test after the UI closes: if it still holds, the user declined. On the
        // direct path from LoginLeaderboard the test is already false, so it never fails there.
        if (!LeaderboardService.Instance.IsAuthenticated && LeaderboardService.Instance.GameCenterHasLoginView)
        {
            currentProcess.Fail(FailedReason.UserDontWantToLogin);
            return;
        }

        currentProcess.SetStage(ProcessingStage.WaitingKTPlayAvailable);
        // If KTPlay is not yet enabled, OnNowAvailableChanged calls Finish later.
        if (manager.NowKTPlayEnabled)
        {
            Finish();
        }
    }

    private void OnNowAvailableChanged()
    {
        if (manager.NowKTPlayEnabled && currentProcess.IsProcessing(ProcessingStage.WaitingKTPlayAvailable))
        {
            Finish();
        }
    }

    /// <summary>
    /// Fails if KTPlay is already showing; otherwise the run stays in Finishing until
    /// OnNowShowingChanged sees the view open.
    /// </summary>
    public void Finish()
    {
        currentProcess.SetStage(ProcessingStage.Finishing);

        if (manager.NowKTPlayShowing)
        {
            currentProcess.Fail(FailedReason.NowKTPlayShowing);
        }
        else
        {
            manager.OpenDeepLink(ktplayDeeplinkID);
        }
    }

    /// <summary>
    /// A show while Finishing moves to InsideKTPlay, and a hide while InsideKTPlay moves to Ready;
    /// any other change is ignored.
    /// </summary>
    private void OnNowShowingChanged()
    {
        if (manager.NowKTPlayShowing && currentProcess.IsProcessing(ProcessingStage.Finishing))
        {
            currentProcess.SetInsideKTplay();
        }
        else if (!manager.NowKTPlayShowing && currentProcess.Status == OpeningStatus.InsideKTPlay)
        {
            currentProcess.SetReady();
        }
    }
}
