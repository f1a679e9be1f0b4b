/*
 * Runs online matchmaking as a state machine that advances once per frame on top of the platform
 * plugin layer. After a local identity based on the Steam user and the session property lists are
 * set up, it runs a privilege check and searches for matching sessions. It then tries each session
 * it found in turn, and hosts a new session when none can be joined. In Update, each Start state
 * issues one request and moves to the matching Wait state; platform callbacks then pick the next
 * state through ChangeMainState, the only place m_mainState changes. A pending game invite
 * interrupts any stage, leaves the current session and restarts from Configuration, while both
 * sides exchange a three-byte payload of character visuals and rating, and disconnects during
 * combat pass through a short connection check before combat is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Pellatia.Online;
using UnityEngine;

// Controls the Matchmaking flow for Online
// E.g. Identity and Privilege checks, Session creation/joining and event triggering
public class MatchmakingController : MonoBehaviour
{
    /// <summary>
    /// Start states issue one platform request each frame until the coordinator accepts it, while
    /// Wait states do nothing in Update and advance only from platform callbacks. Initial and End
    /// have no handler, so the machine stays idle there until StartMatchmaking or an invite moves
    /// it to Configuration.
    /// </summary>
    public enum MainState
    {
        Initial,
        Configuration,
        StartPrivilegeChecks,
        WaitForPrivilegeChecks,
        StartSessionEnumeration,
        WaitForSessionEnumeration,
        StartSessionJoinViaInvite,
        WaitForSessionJoinViaInvite,
        StartSessionJoin,
        WaitForSessionJoin,
        StartSessionCreation,
        WaitForSessionCreation,
        InSession,
        End
    }

    /// <summary>
    /// Set to false on each Configuration and to true only when this client falls back to creating
    /// a session, so it reports whether the current session was hosted here.
    /// </summary>
    public bool IsHost { get; protected set; }
    /// <summary>
    /// Written into the game-mode property on creation and compared with an equals filter on
    /// enumeration; the two values must be equal for this client's searches to find sessions
    /// created by clients running the same code.
    /// </summary>
    private readonly uint GameModeCreationValue = 123;
    private readonly uint GameModeEnumerationValue = 123;

    /// <summary>
    /// Ping started when a disconnect interrupts combat; Update polls it while CheckConnectionTimer
    /// is positive.
    /// </summary>
    private Ping connectionCheckPing;
    /// <summary>
    /// Seconds left to wait for connectionCheckPing; a value above zero means a connection check is
    /// pending, and it is set back to zero once the ping completes.
    /// </summary>
    private float CheckConnectionTimer = 0;
    private const int MaxLogEntries = 6;

    /// <summary>
    /// Rolling log of the newest MaxLogEntries messages, oldest first, shown in m_logDisplay.
    /// </summary>
    private List<string> m_logStrings = new List<string>(MaxLogEntries);
    public tk2dTextMesh m_logDisplay;

    /// <summary>
    /// Range from which each Configuration draws restartTimer, the number of seconds a session may
    /// stay without an opponent before searching again.
    /// </summary>
    public FloatRange RestartSearchTime;
    private float restartTimer;

    public tk2dTextMesh m_sessionMembers;

    /// <summary>
    /// Scratch builder shared by LogMessageToDisplay and MainStateInSession; each sets Length to
    /// zero before building, so one build must finish before the other starts.
    /// </summary>
    private StringBuilder m_tmpBuilder = new StringBuilder(1024 * 10);

    public IOnlinePlatformManager PlatformManager { get; protected set; }


    private LocalUserOnlineIdentity m_localIdentity;
    private OnlineMultiplayerLocalUserId m_localOnlineId;
    private List<OnlineMultiplayerSessionPropertyValue> m_sessionCreationProperties;
    private List<OnlineMultiplayerSessionPropertySearchValue> m_sessionFilterProperties;

    /// <summary>
    /// Sessions returned by the last successful enumeration, tried in order; null outside a search
    /// and cleared once this client starts hosting.
    /// </summary>
    private List<OnlineMultiplayerSessionEnumeratedRoom> m_enumeratedSessions;
    /// <summary>
    /// Index into m_enumeratedSessions of the session being joined; reset to zero in Configuration
    /// and advanced after each failed join.
    /// </summary>
    private int sessionEnumerateCounter = 0;

    /// <summary>
    /// Invite taken from the event monitor; while it is set, a successful privilege check joins
    /// through it instead of searching. It is cleared once a join with it starts, or when the
    /// privilege check or the invite join fails to start.
    /// </summary>
    private OnlineMultiplayerSessionInvite m_gameInviteToJoin;

    /// <summary>
    /// Guards identity creation and callback registration so they happen once per run, although
    /// Configuration is entered on every restart.
    /// </summary>
    private bool m_oneTimeSetupComplete;
    /// <summary>
    /// Payload a joining client sent with its join request; stored by OnJoinDecisionCallback and
    /// read by OnUserJoinedCallback when that user enters the session.
    /// </summary>
    protected byte[] joiningUserData;

    /// <summary>
    /// Creates the platform manager and the user list in Awake so both exist before Start or any
    /// Update; the manager then gets OnAwake, OnStart and OnUpdate in step with Unity's own calls.
    /// </summary>
    private void Awake()
    {
        PlatformManager = new OnlinePlatformManager();
        ActiveSessionUsers = new List<IOnlineMultiplayerSessionUserId>();
        PlatformManager.OnAwake();
    }

    /// <summary>
    /// Members of the current session as this client knows them, the local user included; filled by
    /// the create, join and user-joined callbacks, and cleared when a session ends, the client
    /// disconnects or a search restarts.
    /// </summary>
    public List<IOnlineMultiplayerSessionUserId> ActiveSessionUsers { get; protected set; }

    // Use this for initialization
    private void Start()
    {
        PlatformManager.OnStart();
    }

    /// <summary>
    /// Only sets the state; the real setup runs in the next Update that finds the plugins ready.
    /// MainStateInSession also calls this to search again after leaving a session that stayed
    /// empty.
    /// </summary>
    public void StartMatchmaking()
    {
        ChangeMainState(MainState.Configuration);
        MultiplayerController.Instance.Cleanup();
    }
    
    /// <summary>
    /// Ends matchmaking and, when the game is in combat, cancels that combat as well.
    /// </summary>
    public void CancelMatch()
    {
        EndMatchmaking();
        if(GameStateManager.Instance.IsCombat())
        {
            CombatController.Instance.CancelCombat();
        }
    }

    /// <summary>
    /// Cancels any privilege check or session search still running before EndMatch leaves the
    /// session and moves to End.
    /// </summary>
    public void EndMatchmaking()
    {
        IOnlineMultiplayerPrivilegeChecksCoordinator privilegeChecksCoordinator =
            PlatformManager.OnlineMultiplayerPrivilegeChecksCoordinator();
        if (privilegeChecksCoordinator != null)
        {
            privilegeChecksCoordinator.Cancel();
        }

        IOnlineMultiplayerSessionEnumerateCoordinator sessionEnumerateCoordinator =
            PlatformManager.OnlineMultiplayerSessionEnumerateCoordinator();
        if (sessionEnumerateCoordinator != null)
        {
            sessionEnumerateCoordinator.Cancel();
        }

        EndMatch();
    }

    /// <summary>
    /// Shared by cancellation, disconnects and timeouts; unlike EndMatchmaking it only leaves the
    /// session and does not cancel the privilege or enumeration coordinators.
    /// </summary>
    private void EndMatch()
    {
        IOnlineMultiplayerSessionCoordinator sessionCoordinator = PlatformManager.OnlineMultiplayerSessionCoordinator();
        if (sessionCoordinator != null)
        {
            sessionCoordinator.Leave();
        }
        ActiveSessionUsers.Clear();

        UIController.Instance.OnlineArena.NPC.HideOpponent();

        ChangeMainState(MainState.End);
    }

    /// <summary>
    /// Nothing runs while GameController.Instance is null. The connection check is polled first,
    /// then the invite check runs before PlatformManager.OnUpdate, and the state handlers run only
    /// when PluginsReady returns true; until then the current state is held.
    /// </summary>
    private void Update()
    {
        if(GameController.Instance == null)
        {
            return;
        }

        if(CheckConnectionTimer > 0)
        {
            CheckConnectionTimer -= Time.deltaTime;
            // A completed ping with a positive round-trip time counts as connected, and a
            // completed ping without one counts as disconnected. If the timer runs out first, that
            // also counts as disconnected: with 3 seconds and no reply,
            // ConnectionCheckCompleted(false) fires on the first frame the timer reaches zero or
            // below.
            if(connectionCheckPing.isDone)
            {
                CheckConnectionTimer = 0;
                ConnectionCheckCompleted(connectionCheckPing.time > 0);
            }
            else if(CheckConnectionTimer <= 0)
            {
                ConnectionCheckCompleted(false);
            }
        }

        // Runs every frame before the state switch, so a new invite can interrupt any state,
        // InSession included.
        CheckForGameInvite();

        PlatformManager.OnUpdate();

        if (PlatformManager.PluginsReady())
        {
            switch (m_mainState)
            {
                default:
                    {
                        break;
                    }
                case MainState.Configuration:
                    {
                        MainStateConfiguration();
                        break;
                    }

                case MainState.WaitForPrivilegeChecks:
                case MainState.WaitForSessionEnumeration:
                case MainState.WaitForSessionJoinViaInvite:
                case MainState.WaitForSessionJoin:
                case MainState.WaitForSessionCreation:
                    {
                        // nothing we just wait here for the platform callbacks to fire!
                        break;
                    }

                case MainState.StartPrivilegeChecks:
                    {
                        MainStateStartPrivilegeChecks();
                        break;
                    }

                case MainState.StartSessionEnumeration:
                    {
                        MainStateStartSessionEnumeration();
                        break;
                    }

                case MainState.StartSessionJoinViaInvite:
                    {
                        MainStateStartSessionJoinViaInvite();
                        break;
                    }

                case MainState.StartSessionJoin:
                    {
                        MainStateStartSessionJoin();
                        break;
                    }

                case MainState.StartSessionCreation:
                    {
                        MainStateStartSessionCreation();
                        break;
                    }

                case MainState.InSession:
                    {
                        MainStateInSession();
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Resets the per-search state, draws a new restart delay and rebuilds both property lists.
    /// m_gameInviteToJoin is not among the cleared fields, so an invite stored by
    /// CheckForGameInvite survives until the privilege-check callback.
    /// </summary>
    private void MainStateConfiguration()
    {
        // Clear
        m_localOnlineId = null;
        m_sessionCreationProperties = null;
        m_sessionFilterProperties = null;
        m_enumeratedSessions = null;
        sessionEnumerateCounter = 0;
        IsHost = false;
        ActiveSessionUsers.Clear();
        restartTimer = RestartSearchTime.Random();
        Debug.Log("Restart timer: " + restartTimer);

        if (null != m_sessionMembers)
        {
            m_sessionMembers.text = "";
        }

        // Once per execution
        if (!m_oneTimeSetupComplete)
        {
            m_oneTimeSetupComplete = true;
            CreateLocalUserIdentity();
            IOnlineMultiplayerSessionCoordinator sessionCoordinator = PlatformManager.OnlineMultiplayerSessionCoordinator();
            DebugUtils.Assert(sessionCoordinator != null, "invalid session coordinator");
            sessionCoordinator.RegisterDisconnectionCallback(OnDisconnectionCallback);
            sessionCoordinator.RegisterRemoteUserDisconnectionCallback(OnRemoteUserDisconnectionCallback);
            sessionCoordinator.RegisterDataReceivedCallback(OnDataReceivedCallback);
        }

        CreatePropertiesForSessionCreation();
        CreatePropertiesForSessionEnumeration();

        // complete the transition
        if (m_localIdentity != null &&
            m_sessionCreationProperties != null &&
            m_sessionFilterProperties != null)
        {
            ChangeMainState(MainState.StartPrivilegeChecks);
        }
        else
        {
            LogMessageToDisplay(Utils.LOCA("Could not connect to Matchmaking!", ELoca.UI) + "\n" + Utils.LOCA("Failed to create the {LocalUserOnlineIdentity}.", ELoca.UI), true);
            ChangeMainState(MainState.End);
        }
    }

    /// <summary>
    /// A busy coordinator leaves the state unchanged so the start is retried next frame. A missing
    /// coordinator or a refused start ends matchmaking and drops any pending invite.
    /// </summary>
    private void MainStateStartPrivilegeChecks()
    {
        IOnlineMultiplayerPrivilegeChecksCoordinator onlineMultiplayerPrivilegeCoordinator = PlatformManager.OnlineMultiplayerPrivilegeChecksCoordinator();
        if (onlineMultiplayerPrivilegeCoordinator != null)
        {
            if (!onlineMultiplayerPrivilegeCoordinator.IsIdle())
            {
                return;
            }

            if (onlineMultiplayerPrivilegeCoordinator.Start(
                m_localIdentity,
                OnPrivilegeCheckCallback))
            {
                ChangeMainState(MainState.WaitForPrivilegeChecks);
                return;
            }
        }

        // If we get here we failed to start the privilege checks for session creation / joining....
        m_gameInviteToJoin = null;
        LogMessageToDisplay(Utils.LOCA("Could not connect to Matchmaking!", ELoca.UI) + "\n" + Utils.LOCA("Failed to start the privilege checks.", ELoca.UI), true);
        ChangeMainState(MainState.End);
    }

    /// <summary>
    /// On success, the local online id passed here is the one every later enumerate, join and
    /// create call uses. Any failure, a null result included, drops the invite and ends
    /// matchmaking.
    /// </summary>
    private void OnPrivilegeCheckCallback(OnlineMultiplayerReturnCode<OnlineMultiplayerPrivilegeCheckResult> result,
        OnlineMultiplayerLocalUserId localOnlineUser)
    {
        // update the plugins with the result from the callback
        // this is required as otherwise you could get issues EG alerts during network callbacks.
        PlatformManager.OnlineMultiplayerEventMonitor();

        if (result != null)
        {
            if (result.m_returnCode == OnlineMultiplayerReturnCode<OnlineMultiplayerPrivilegeCheckResult>.Code.eSuccess)
            {
                // If we get here we have privilege to Create/Join Online Sessions
                // EG. The player is logged in / Online
                DebugUtils.Assert(localOnlineUser != null,
                    "localOnlineUser is null when privilege check request succeeded! programming error!");
                m_localOnlineId = localOnlineUser;

                // Depending on if we are starting a session due to an received invite or not...
                ChangeMainState(
                    m_gameInviteToJoin == null
                        ? MainState.StartSessionEnumeration
                        : MainState.StartSessionJoinViaInvite);
                return;
            }
            else
            {
                // The generic message is shown only when DisplayPlatformSpecificError returns
                // false.
                if(!result.DisplayPlatformSpecificError(false))
                {
                    LogMessageToDisplay(Utils.LOCA("Could not connect to Matchmaking!", ELoca.UI), true);
                }
            }
        }

        // If we get here we don't have privilege to either Create/Join Online Sessions
        // EG. The player is logged out / offline mode
        m_gameInviteToJoin = null;
        ChangeMainState(MainState.End);
    }

    /// <summary>
    /// Searches with the version and game-mode equals filters, capped at
    /// OnlineMultiplayerConfig.MaxBrowsedSessionsToEnumerate results. If the search cannot start,
    /// the client falls back to hosting instead of ending.
    /// </summary>
    private void MainStateStartSessionEnumeration()
    {
        IOnlineMultiplayerSessionEnumerateCoordinator onlineMultiplayerSessionEnumerateCoordinator = PlatformManager.OnlineMultiplayerSessionEnumerateCoordinator();
        if (onlineMultiplayerSessionEnumerateCoordinator != null)
        {
            if (!onlineMultiplayerSessionEnumerateCoordinator.IsIdle())
            {
                return;
            }

            if (onlineMultiplayerSessionEnumerateCoordinator.Start(
                    m_localOnlineId,
                    m_sessionFilterProperties,
                    OnlineMultiplayerConfig.MaxBrowsedSessionsToEnumerate,
                    OnSessionEnumerateCallback))
            {
                ChangeMainState(MainState.WaitForSessionEnumeration);
                return;
            }
        }

        LogMessageToDisplay("Failed to start the session enumeration.", false);
        ChangeMainState(MainState.StartSessionCreation);
    }

    /// <summary>
    /// A failed request and an empty result are treated alike, and both lead to hosting. A
    /// non-empty list starts joining at index zero, because Configuration reset
    /// sessionEnumerateCounter.
    /// </summary>
    private void OnSessionEnumerateCallback(List<OnlineMultiplayerSessionEnumeratedRoom> availableSessions, bool requestSuccessful)
    {
        if (requestSuccessful && availableSessions != null && availableSessions.Count > 0)
        {
            m_enumeratedSessions = availableSessions;
            ChangeMainState(MainState.StartSessionJoin);
            UIController.Instance.OnlineArena.FoundOpponent(true);
        }
        else
        {
            ChangeMainState(MainState.StartSessionCreation);
        }
    }

    /// <summary>
    /// Needs both the session coordinator and the event monitor. The invite is cleared whether the
    /// join starts or not, so one invite leads to at most one join attempt; if it cannot start, the
    /// client hosts instead.
    /// </summary>
    private void MainStateStartSessionJoinViaInvite()
    {
        IOnlineMultiplayerSessionCoordinator sessionCoordinator = PlatformManager.OnlineMultiplayerSessionCoordinator();
        IOnlineMultiplayerEventMonitor eventMonitor = PlatformManager.OnlineMultiplayerEventMonitor();
        if (sessionCoordinator != null && eventMonitor != null)
        {
            if (!sessionCoordinator.IsIdle())
            {
                return;
            }

            byte[] sendJoinRequestData = GetInitialSendData();

            if (m_gameInviteToJoin != null &&
                sessionCoordinator.Join(
                m_localOnlineId,
                sendJoinRequestData,
                m_gameInviteToJoin,
                OnSessionJoinViaInviteCallback))
            {
                m_gameInviteToJoin = null;
                ChangeMainState(MainState.WaitForSessionJoinViaInvite);
                return;
            }
        }

        m_gameInviteToJoin = null;
        LogMessageToDisplay("Failed to start the join session via invite!", false);
        UIController.Instance.OnlineArena.FoundOpponent(false);
        ChangeMainState(MainState.StartSessionCreation);
    }

    /// <summary>
    /// On success the member list is copied into ActiveSessionUsers and the host's reply payload
    /// sets up the opponent display. Unlike a join to a searched session, a failed invite join ends
    /// matchmaking instead of falling back to hosting.
    /// </summary>
    private void OnSessionJoinViaInviteCallback(OnlineMultiplayerReturnCode<OnlineMultiplayerSessionJoinResult> result, byte[] replyData,
        int replyDataSize)
    {
        if (result != null)
        {
            if (result.m_returnCode == OnlineMultiplayerReturnCode<OnlineMultiplayerSessionJoinResult>.Code.eSuccess)
            {
                IOnlineMultiplayerSessionUserId[] sessionUsers = PlatformManager.OnlineMultiplayerSessionCoordinator().Members();
                DebugUtils.Assert(sessionUsers != null, "invalid members!");
                for (int ii = 0; ii < sessionUsers.Length; ++ii)
                {
                    ActiveSessionUsers.Add(sessionUsers[ii]);
                }
                ProcessInitialSendData(replyData);
                ChangeMainState(MainState.InSession);
                return;
            }
            else
            {
                if(!result.DisplayPlatformSpecificError(false))
                {
                    LogMessageToDisplay(Utils.LOCA("Failed to join the session from invite! : ", ELoca.UI) + result.m_returnCode.ToString(), true);
                }
            }
        }

        ChangeMainState(MainState.End);
    }

    /// <summary>
    /// Tries the session at sessionEnumerateCounter; this state is only entered while that index is
    /// below m_enumeratedSessions.Count. If the join cannot start, any remaining sessions are
    /// skipped and the client hosts.
    /// </summary>
    private void MainStateStartSessionJoin()
    {
        IOnlineMultiplayerSessionCoordinator sessionCoordinator = PlatformManager.OnlineMultiplayerSessionCoordinator();
        if (sessionCoordinator != null)
        {
            if (!sessionCoordinator.IsIdle())
            {
                return;
            }

            byte[] sendJoinRequestData = GetInitialSendData();

            if (sessionCoordinator.Join(
                m_localOnlineId,
                sendJoinRequestData,
                m_enumeratedSessions[sessionEnumerateCounter],
                OnSessionJoinCallback))
            {
                ChangeMainState(MainState.WaitForSessionJoin);
                return;
            }
        }

        LogMessageToDisplay("Failed to start the join session!", false);
        UIController.Instance.OnlineArena.FoundOpponent(false);
        ChangeMainState(MainState.StartSessionCreation);
    }


    /// <summary>
    /// A rejected join moves on to the next session found. With three sessions where the first two
    /// fail, the counter goes 0, 1, 2 and the third is tried; if that also fails the counter
    /// reaches 3, equal to Count, and the client hosts. A null result hosts at once.
    /// </summary>
    private void OnSessionJoinCallback(OnlineMultiplayerReturnCode<OnlineMultiplayerSessionJoinResult> result, byte[] replyData,
        int replyDataSize)
    {
        if (result != null)
        {
            if (result.m_returnCode == OnlineMultiplayerReturnCode<OnlineMultiplayerSessionJoinResult>.Code.eSuccess)
            {
                IOnlineMultiplayerSessionUserId[] sessionUsers = PlatformManager.OnlineMultiplayerSessionCoordinator().Members();
                DebugUtils.Assert(sessionUsers != null, "invalid members!");
                for (int ii = 0; ii < sessionUsers.Length; ++ii)
                {
                    ActiveSessionUsers.Add(sessionUsers[ii]);
                }
                ProcessInitialSendData(replyData);
                ChangeMainState(MainState.InSession);
                return;
            }
            else
            {
                sessionEnumerateCounter++;
                LogMessageToDisplay("Failed to join the session! : " + result.m_returnCode, false);
                if(sessionEnumerateCounter < m_enumeratedSessions.Count)
                {
                    ChangeMainState(MainState.StartSessionJoin);
                    return;
                }
            }
        }

        UIController.Instance.OnlineArena.FoundOpponent(false);
        ChangeMainState(MainState.StartSessionCreation);
    }

    /// <summary>
    /// Clears the search results and marks this client as host before the coordinator check, so
    /// both stay set while a busy coordinator delays the create. The session is made visible to
    /// matchmaking with an empty custom category, and the join-decision and user-joined callbacks
    /// handle an opponent who arrives later. A refused start ends matchmaking.
    /// </summary>
    private void MainStateStartSessionCreation()
    {
        m_enumeratedSessions = null;
        IsHost = true;

        IOnlineMultiplayerSessionCoordinator sessionCoordinator = PlatformManager.OnlineMultiplayerSessionCoordinator();
        if (sessionCoordinator != null)
        {
            if (!sessionCoordinator.IsIdle())
            {
                return;
            }

            OnlineMultiplayerSessionJoinDecisionCallback joinDecisionCallback = OnJoinDecisionCallback;
            OnlineMultiplayerSessionUserJoinedCallback userJoinedCallback = OnUserJoinedCallback;
            if (sessionCoordinator.Create(
                m_localOnlineId,
                m_sessionCreationProperties,
                OnlineMultiplayerSessionVisibility.eMatchmaking,     // visibility
                "",                                     // customCategory
                null,                                   // customCategoryValuesArray
                OnSessionCreateCallback,
                joinDecisionCallback,
                userJoinedCallback))
            {
                ChangeMainState(MainState.WaitForSessionCreation);
                return;
            }
        }

        LogMessageToDisplay(Utils.LOCA("Could not connect to Matchmaking!", ELoca.UI) + "\n" + Utils.LOCA("Failed to start the session creation.", ELoca.UI), true);
        ChangeMainState(MainState.End);
    }

    /// <summary>
    /// A new session is expected to hold only the host, so its single member becomes the first
    /// entry of ActiveSessionUsers; the opponent is added later by OnUserJoinedCallback. Failure
    /// ends matchmaking.
    /// </summary>
    private void OnSessionCreateCallback(OnlineMultiplayerReturnCode<OnlineMultiplayerSessionCreateResult> result)
    {
        if (result != null)
        {
            if (result.m_returnCode == OnlineMultiplayerReturnCode<OnlineMultiplayerSessionCreateResult>.Code.eSuccess)
            {
                IOnlineMultiplayerSessionUserId[] sessionUsers = PlatformManager.OnlineMultiplayerSessionCoordinator().Members();
                DebugUtils.Assert(sessionUsers != null && 1 == sessionUsers.Length, "invalid members!");
                ActiveSessionUsers.Add(sessionUsers[0]);
                ChangeMainState(MainState.InSession);
                return;
            }
            else
            {
                if(!result.DisplayPlatformSpecificError(false))
                {
                    LogMessageToDisplay(Utils.LOCA("Could not connect to Matchmaking!", ELoca.UI) + "\n" + Utils.LOCA("Failed to create the session : ", ELoca.UI) + result.m_returnCode.ToString(), true);
                }
            }
        }

        ChangeMainState(MainState.End);
    }

    /// <summary>
    /// Counts restartTimer down each frame. If the session still has fewer than two users when the
    /// timer passes zero and no combat start has arrived, the client leaves and starts matchmaking
    /// again, which draws a new delay. For example, a host left alone with a 20-second delay
    /// searches again after about 20 seconds.
    /// </summary>
    private void MainStateInSession()
    {
        restartTimer -= Time.deltaTime;
        if (ActiveSessionUsers.Count < 2 && restartTimer < 0 && !MultiplayerController.Instance.ReceivedCombatStart)
        {
            IOnlineMultiplayerSessionCoordinator sessionCoordinator = PlatformManager.OnlineMultiplayerSessionCoordinator();
            if (sessionCoordinator != null)
            {
                sessionCoordinator.Leave();
            }
            StartMatchmaking();
        }

        // display the users connected to the session
        m_tmpBuilder.Length = 0;

        // Sorting by UniqueId keeps the displayed order the same from frame to frame, whatever
        // order users joined in.
        ActiveSessionUsers.Sort((p1, p2) => p1.UniqueId.CompareTo(p2.UniqueId));

        // The member text is rebuilt every frame: the host line is prefixed with <Host>, and each
        // line shows the unique id in brackets followed by the display name.
        for (int ii = 0; ii < ActiveSessionUsers.Count; ++ii)
        {
            IOnlineMultiplayerSessionUserId player = ActiveSessionUsers[ii];
            if (player.IsHost)
            {
                m_tmpBuilder.Append("<Host>");
            }
            m_tmpBuilder.Append("(");
            m_tmpBuilder.Append(player.UniqueId.ToString());
            m_tmpBuilder.Append(") ");
            m_tmpBuilder.Append(player.DisplayName);
            m_tmpBuilder.AppendLine("");
        }
        if (null != m_sessionMembers)
        {
            m_sessionMembers.text = m_tmpBuilder.ToString();
        }
    }

    // Called on the Host Platform before placing the user in the session
    private OnlineMultiplayerSessionJoinResult OnJoinDecisionCallback(
        IOnlineMultiplayerSessionUserId joiningUserId,      // the unique platform user id
        byte[] joiningUserData,                             // user supplied data sent in the join callback
        out byte[] replyData,                               // send back data to the user joining the session
        out int replyDataSize)                              // size of the send data
    {
        // Every join request is accepted. The joiner's payload is kept in the field for
        // OnUserJoinedCallback (this. is needed because the parameter has the same name). The
        // host's own three-byte payload goes back as the reply that the joiner's join callback
        // decodes.
        this.joiningUserData = joiningUserData;

        byte[] sendData = GetInitialSendData();
        replyData = sendData;
        replyDataSize = sendData.Length;

        UIController.Instance.OnlineArena.FoundOpponent(true);
        return OnlineMultiplayerSessionJoinResult.eSuccess;
    }

    /// <summary>
    /// Ignored outside InSession. The new user is added, the opponent display is built from the
    /// payload stored by OnJoinDecisionCallback, and the host sends its monster setup through the
    /// MultiplayerController on the same GameObject.
    /// </summary>
    private void OnUserJoinedCallback(IOnlineMultiplayerSessionUserId joiningUserId)
    {
        if (m_mainState == MainState.InSession)
        {
            if (joiningUserId != null)
            {
                ActiveSessionUsers.Add(joiningUserId);
                ProcessInitialSendData(joiningUserData);
                GetComponent<MultiplayerController>().SendMonsterSetup();
            }
        }
    }

    /// <summary>
    /// Acts only in InSession with a non-null user: combat is resolved through OnDisconnect before
    /// EndMatch leaves the session.
    /// </summary>
    private void OnRemoteUserDisconnectionCallback(IOnlineMultiplayerSessionUserId leavingUserId)
    {
        if (m_mainState == MainState.InSession)
        {
            if (leavingUserId != null)
            {
                OnDisconnect();
                LogMessageToDisplay("Opponent disconnected from the session!", false);
                EndMatch();
            }
        }
    }

    /// <summary>
    /// The user list and member display are cleared in any state, but the match is ended only when
    /// the client was InSession.
    /// </summary>
    private void OnDisconnectionCallback(OnlineMultiplayerReturnCode<OnlineMultiplayerSessionDisconnectionResult> result)
    {
        ActiveSessionUsers.Clear();

        if (null != m_sessionMembers)
        {
            m_sessionMembers.text = "";
        }

        if (m_mainState == MainState.InSession)
        {
            OnDisconnect();
            if(!result.DisplayPlatformSpecificError(false))
            {
                LogMessageToDisplay("Disconnected from the session : " + result.m_returnCode, false);
            }
            EndMatch();
        }
    }

    /// <summary>
    /// Resolves combat the same way as a session disconnect, then ends the match.
    /// </summary>
    public void OpponentTimeout()
    {
        Debug.Log("Opponent timed out!");
        OnDisconnect();
        EndMatch();
    }

    /// <summary>
    /// Acts only during a combat that has not reached EndCombat and is not already ended. When no
    /// cancel reason is set yet, combat keeps running while a connection check picks the reason;
    /// when a reason is already set, combat is cancelled at once.
    /// </summary>
    private void OnDisconnect()
    {
        if(GameStateManager.Instance.IsCombat() && CombatController.Instance.State.CurrentState.ID < CombatController.CombatStates.EndCombat && !MultiplayerController.Instance.CombatEnded)
        {
            if (GameController.Instance.MultiplayerController.CancelCombatType == MultiplayerController.ECancelCombatType.None)
            {
                    // Starts the check with a three-second window; Update completes it through
                    // ConnectionCheckCompleted.
                    connectionCheckPing = new Ping("8.8.8.8");
                    CheckConnectionTimer = 3f;
                    return;
            }

            CombatController.Instance.CancelCombat();
        }
    }

    /// <summary>
    /// A successful ping sets the cancel reason to OpponentDisconnected and a failed one sets
    /// Disconnected; combat is cancelled in both cases.
    /// </summary>
    private void ConnectionCheckCompleted(bool isConnected)
    {
        if(isConnected)
        {
            GameController.Instance.MultiplayerController.CancelCombatType = MultiplayerController.ECancelCombatType.OpponentDisconnected;
        }
        else
        {
            GameController.Instance.MultiplayerController.CancelCombatType = MultiplayerController.ECancelCombatType.Disconnected;
        }

        CombatController.Instance.CancelCombat();
    }

    /// <summary>
    /// Game data reaches the MultiplayerController on the same GameObject only while InSession;
    /// data arriving in any other state is dropped.
    /// </summary>
    private void OnDataReceivedCallback(IOnlineMultiplayerSessionUserId fromUserId, byte[] receivedData, int receivedDataSize)
    {
        if (m_mainState == MainState.InSession)
        {
            GetComponent<MultiplayerController>().ReceivedData(receivedData, receivedDataSize);
        }
    }

    /// <summary>
    /// Polls the event monitor each frame once the plugins are ready and an identity exists. On a
    /// pending invite it stores the invite, flushes the event, cancels all coordinator work, leaves
    /// the session and restarts from Configuration. The stored invite then sends the privilege
    /// callback to StartSessionJoinViaInvite.
    /// </summary>
    private void CheckForGameInvite()
    {
        if (PlatformManager.PluginsReady() && m_localIdentity != null)
        {
            IOnlineMultiplayerEventMonitor eventMonitor = PlatformManager.OnlineMultiplayerEventMonitor();
            if (eventMonitor != null)
            {
                OnlineMultiplayerEventStatus eventStatus = eventMonitor.Update(m_localIdentity);
                if (OnlineMultiplayerEventStatus.ePendingInviteToPrimaryUser == eventStatus)
                {
                    // store the invite and flush the event incase the invite is accepted
                    // later on when joining the session
                    m_gameInviteToJoin = eventMonitor.PendingInviteEvent;
                    eventMonitor.Flush();

                    // cancel any online plugin coordinator work
                    IOnlineMultiplayerPrivilegeChecksCoordinator privilegeChecksCoordinator =
                        PlatformManager.OnlineMultiplayerPrivilegeChecksCoordinator();
                    if (privilegeChecksCoordinator != null)
                    {
                        privilegeChecksCoordinator.Cancel();
                    }

                    IOnlineMultiplayerSessionEnumerateCoordinator sessionEnumerateCoordinator =
                        PlatformManager.OnlineMultiplayerSessionEnumerateCoordinator();
                    if (sessionEnumerateCoordinator != null)
                    {
                        sessionEnumerateCoordinator.Cancel();
                    }

                    IOnlineMultiplayerSessionCoordinator sessionCoordinator =
                        PlatformManager.OnlineMultiplayerSessionCoordinator();
                    if (sessionCoordinator != null)
                    {
                        sessionCoordinator.Leave();
                    }

                    ChangeMainState(MainState.Configuration);
                }
            }
        }
    }

    /// <summary>
    /// Builds the identity from the current Steam user id. Any exception is logged and leaves the
    /// identity null, which makes Configuration end matchmaking.
    /// </summary>
    private void CreateLocalUserIdentity()
    {
        try
        {
            m_localIdentity = new LocalUserOnlineIdentity()
            {
                // Request a steam local user
                m_steamID = Steamworks.SteamUser.GetSteamID(),
            };
        }
        catch (Exception e)
        {
            DebugUtils.LogError(e.Message + "\n" + e.StackTrace);
            m_localIdentity = null;
        }
    }

    /// <summary>
    /// Sessions are created with two properties, the code version and the game-mode value, and
    /// these are what the enumeration filters compare against.
    /// </summary>
    private void CreatePropertiesForSessionCreation()
    {
        IOnlineMultiplayerSessionPropertyCoordinator propertyCoordinator = PlatformManager.OnlineMultiplayerSessionPropertyCoordinator();
        DebugUtils.Assert(propertyCoordinator != null, "IOnlineMultiplayerSessionPropertyCoordinator is null, this should never happen!");

        // Create the values for the session properties
        // Could be queryable or not
        // Used to filter in Session Enumeration
        // Used to place users into Quickplay/Ranked or any custom type of session EG. Custom games, etc....

        // Create the session properties, in this example we will create some session properties.
        m_sessionCreationProperties = new List<OnlineMultiplayerSessionPropertyValue>();

        OnlineMultiplayerSessionPropertyValue sessionPropertiesVersion = new OnlineMultiplayerSessionPropertyValue
        {
            m_property = propertyCoordinator.FindProperty(OnlineMultiplayerSessionPropertyId.eVersion),
            m_value = OnlineMultiplayerConfig.CodeVersion
        };
        m_sessionCreationProperties.Add(sessionPropertiesVersion);

        OnlineMultiplayerSessionPropertyValue sessionPropertiesWaitingEpoch = new OnlineMultiplayerSessionPropertyValue
        {
            m_property = propertyCoordinator.FindProperty(OnlineMultiplayerSessionPropertyId.eGameMode),
            m_value = GameModeCreationValue
        };
        m_sessionCreationProperties.Add(sessionPropertiesWaitingEpoch);
    }

    /// <summary>
    /// Both filters use equals, so a search returns only sessions whose version equals
    /// OnlineMultiplayerConfig.CodeVersion and whose game mode equals GameModeEnumerationValue;
    /// clients on different code versions never match.
    /// </summary>
    private void CreatePropertiesForSessionEnumeration()
    {
        IOnlineMultiplayerSessionPropertyCoordinator propertyCoordinator = PlatformManager.OnlineMultiplayerSessionPropertyCoordinator();
        DebugUtils.Assert(propertyCoordinator != null, "IOnlineMultiplayerSessionPropertyCoordinator is null, this should never happen!");

        // Create the filter values for the session properties.
        // In the example below create a filter 
        // All filters are ANDED together
        m_sessionFilterProperties = new List<OnlineMultiplayerSessionPropertySearchValue>();

        OnlineMultiplayerSessionPropertySearchValue sessionPropertiesVersionFilter = new OnlineMultiplayerSessionPropertySearchValue
        {
            m_property = propertyCoordinator.FindProperty(OnlineMultiplayerSessionPropertyId.eVersion),
            m_value = OnlineMultiplayerConfig.CodeVersion,
            m_operator = OnlineMultiplayerSessionPropertySearchValue.Operator.eEquals
        };
        m_sessionFilterProperties.Add(sessionPropertiesVersionFilter);

        OnlineMultiplayerSessionPropertySearchValue sessionPropertiesWaitingEpochFilter = new OnlineMultiplayerSessionPropertySearchValue
        {
            m_property = propertyCoordinator.FindProperty(OnlineMultiplayerSessionPropertyId.eGameMode),
            m_value = GameModeEnumerationValue,
            m_operator = OnlineMultiplayerSessionPropertySearchValue.Operator.eEquals
        };
        m_sessionFilterProperties.Add(sessionPropertiesWaitingEpochFilter);
    }

    /// <summary>
    /// Current step of the flow; changed only through ChangeMainState.
    /// </summary>
    private MainState m_mainState;

    /// <summary>
    /// A request for the current state is ignored without logging. Moving to End while the arena UI
    /// is still queued also cancels the UI's matchmaking. Each real transition is logged but not
    /// shown to the user.
    /// </summary>
    public void ChangeMainState(MainState newStatus)
    {
        if(newStatus == m_mainState)
        {
            return;
        }

        if(newStatus == MainState.End && UIController.Instance.OnlineArena.IsInQueue)
        {
            UIController.Instance.OnlineArena.CancelMatchmaking();
        }

        LogMessageToDisplay(newStatus.ToString(), false);

        m_mainState = newStatus;
    }

    /// <summary>
    /// Three-byte payload: character visuals, then the rating's high byte and low byte. A rating of
    /// 1000 gives 1000 / 256 = 3 and 1000 % 256 = 232, and ProcessInitialSendData rebuilds 3 * 256
    /// + 232 = 1000. Only ratings from 0 to 65535, and visuals values that fit in a byte, survive
    /// the round trip.
    /// </summary>
    protected byte[] GetInitialSendData()
    {
        return new byte[]
        {
            (byte)PlayerController.Instance.CharacterVisuals,
            (byte)(MultiplayerController.Instance.Rating / 256),    // two byte number (0-65,535);
            (byte)(MultiplayerController.Instance.Rating % 256)
        };
    }

    /// <summary>
    /// Decodes a payload from GetInitialSendData, which needs at least three bytes, and shows the
    /// opponent; a null payload does nothing. The opponent name comes from the last non-local user
    /// in ActiveSessionUsers, or is empty if there is none, so users must be added before this is
    /// called.
    /// </summary>
    protected void ProcessInitialSendData(byte[] data)
    {
        if (data != null)
        {
            string userName = string.Empty;
            foreach (IOnlineMultiplayerSessionUserId user in ActiveSessionUsers)
            {
                if(!user.IsLocal)
                {
                    userName = user.DisplayName;
                }
            }

            MultiplayerController.Instance.OpponentRating = data[1] * 256 + data[2];
            UIController.Instance.OnlineArena.NPC.SetOpponentVisible((ECharacterVisuals)data[0], MultiplayerController.Instance.OpponentRating, userName);
        }
    }

    /// <summary>
    /// Every message goes to the Unity log and the rolling list, but only those with displayToUser
    /// also appear as an arena error. Once the list holds MaxLogEntries the oldest is removed
    /// first, so with six entries a seventh message drops the first before it is added.
    /// </summary>
    public void LogMessageToDisplay(string msg, bool displayToUser = true)
    {
        if(displayToUser)
        {
            UIController.Instance.OnlineArena.ShowError(msg);
        }
        if (MaxLogEntries == m_logStrings.Count)
        {
            m_logStrings.RemoveAt(0);
        }

        Debug.Log(msg);
        m_logStrings.Add(msg);

        m_tmpBuilder.Length = 0;
        for (int ii = 0; ii < m_logStrings.Count; ++ii)
        {
            m_tmpBuilder.AppendLine(m_logStrings[ii]);
        }

        if (null != m_logDisplay)
        {
            m_logDisplay.text = m_tmpBuilder.ToString();
        }
    }
}
