/*
 * Keeps game objects in step between one host and its clients in a networked match, using numbered
 * RPC messages sent through NTHandlerServer. While a game runs, the host reacts to local events
 * (launch, creation, kill, removal, mass change, damage, energy, constellation change) by giving
 * each object a numeric net id and broadcasting its state. Each Receive_Host handler except
 * Receive_Host_GetDamage returns at once on the host, and each Receive_Client handler returns at
 * once on a non-host, so every peer acts only on messages meant for its role. A launched object
 * first gets a string local id, so the side that launched it can match the host's reply to it. The
 * two dictionaries map local ids and net ids to objects; both are dropped and rebuilt in
 * CleanData. UpdateMe polls the network every frame and, on the host, sends periodic position and
 * mass corrections.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Net.Sockets;
using System.Text;
using Network;

public class NetworkHandlerTEST : ControllerBase
{
    /// <summary>
    /// Values 1 to 9 are sent by the host to clients and values from 100 are sent by clients to the
    /// host; each value is cast to short and written first in its message, so both sides must use
    /// the same numbers.
    /// </summary>
    public enum RPC
    {
        Host_CreatePlayObject = 1, // host to clients: dynamic creation temp object => create server id for new object
        Host_KillObject = 2, // host to clients: object is destoyed
        Host_UpdateObjectPosition = 3, // host to clients: positions correction
        Host_UpdateObjectMass = 4, // host to clients: correction mass into all objects
        Host_UpdateConstellations = 5, // host to clients: update constellation data
        Host_OnPrepareToStartGame = 6, // host to clients: start level
        Host_RemoveObject = 7, // host to clients: = Host_KillObject, but without effect and sound
        Host_GetDamage = 8, // host to clients: get damage data...
        Host_GetEnergy = 9, // host to clients: get energy data...
        Client_CreatePlayObject = 100, // client to host: client is created new object for other clients => getting temp id
        Client_ObjectIsNull = 101, // client to host: client wants get state for object
        Client_GetConstellations = 102, // client to host: client wants get constellations data
    }

    public delegate void NetMessageHandler(NetMessage msg);

    [SerializeField]
    private bool initOnStart = false;
    [SerializeField]
    private ServerConfig config;

    /// <summary>
    /// Stays -1 until Start opens a socket from config; the connect call also uses it.
    /// </summary>
    private int socketId = -1;

    /// <summary>
    /// Filled only through RegisterMessageHandler and read by OnRealTimeMessageReceived to dispatch
    /// decoded messages by their id.
    /// </summary>
    protected Dictionary<short, NetMessageHandler> _handlers = new Dictionary<short, NetMessageHandler>();
    /// <summary>
    /// Maps a local id (player id text followed by the object's hash code) to the object that id
    /// was made for, so a host reply that echoes the local id finds the object the sender launched.
    /// </summary>
    private Dictionary<string, PhysicObject> _objectsTemporaryData = new Dictionary<string, PhysicObject>();
    /// <summary>
    /// Maps a net id to its object on every peer. Removing an entry is what stops later kill or
    /// remove messages being sent twice for one object.
    /// </summary>
    private Dictionary<uint, PhysicObject> _networkObjects = new Dictionary<uint, PhysicObject>();
    private NetPlayer netPlayer = new NetPlayer(0);
    private bool gameIsStarted = false; // game is run

    /// <summary>
    /// Used as a period in seconds. With 3, UpdateMe sends a full position and mass correction
    /// about every 3 seconds, and OnUpdateBodyMass sends at most one mass change every 0.3 seconds.
    /// </summary>
    [SerializeField]
    private float updatePositionFrequency = 3;
    [SerializeField]
    private float updateMassFrequency = 0.3f;
    /// <summary>
    /// Countdown timers cut by Time.deltaTime in UpdateMe. The mass timer is clamped at 0, so
    /// OnUpdateBodyMass can test it with "&gt; 0".
    /// </summary>
    private float _updatePosCurTime = 0;
    private float _updateMassCurTime = 0;

    public bool standartVariant;
    private float roomSetupProgress;
    private bool canCreateOrJoinRoom = true;

    /// <summary>
    /// Next host-issued net id. Each new id is made by incrementing before use, so the first object
    /// gets 2 unless 2 is already taken, and 0 stays free to mean "no identifier".
    /// </summary>
    private uint objectNetId = 1;

    // GAME VARIANTS

    [SerializeField]
    private List<NetGameVariant> _gameVariants = new List<NetGameVariant>();

    [Range(2, 4)]
    public uint maxPlayers = 2;
    public string mapSize = "Small"; // Empty, Small

    public static NetworkHandlerTEST Instance { get; private set; }

    /// <summary>
    /// The role comes from config.listenPort; IsHost below returns the same value.
    /// </summary>
    public bool isHost { get { return config.listenPort; } }
    public bool enableConstellations { get; set; }

    /// <summary>
    /// Looks up the variant that matches maxPlayers and mapSize. If none matches, it falls back to
    /// the variant with id 1, and it gives null if that is missing too.
    /// </summary>
    public NetGameVariant GetSelectedGameVariant()
    {
        NetGameVariant v = GetGameVariant(maxPlayers, mapSize);
        if (v == null)
        {
            return GetGameVariant(1);
        }

        return v;
    }
    public List<NetGameVariant> GetGameVariants()
    {
        return _gameVariants;
    }
    /// <summary>
    /// Gives the first variant in list order whose Id matches, or null.
    /// </summary>
    public NetGameVariant GetGameVariant(uint id)
    {
        foreach (NetGameVariant a in _gameVariants)
        {
            if (a.Id == id)
            {
                return a;
            }
        }
        return null;
    }
    /// <summary>
    /// Both the player count and the map size string must match exactly, so "small" does not match
    /// "Small".
    /// </summary>
    public NetGameVariant GetGameVariant(uint players, string mapSize)
    {
        foreach (NetGameVariant a in _gameVariants)
        {
            if (a.Players == players && a.MapSize == mapSize)
            {
                return a;
            }
        }
        return null;
    }

    public bool IsHost { get { return isHost; } }
    /// <summary>
    /// Gives 0 for a null object or one with no NetIdentifier. Kill and damage messages then carry
    /// 0, which no registered object has.
    /// </summary>
    public uint GetObjectNetId(PlayObject obj)
    {
        if (obj == null)
        {
            return 0;
        }
        NetIdentifier netId = obj.GetComponent<NetIdentifier>();
        return netId != null ? netId.Id : 0;
    }

    private static uint MIN_PLAYERS = 2;

    protected override void Awake()
    {
        base.Awake();
        // Other code reaches this component through the static Instance; OnDestroy sets it back to
        // null.
        Instance = this;
    }
    void Start()
    {
        // Nothing is set up unless the application runs in test network mode and initOnStart is
        // set in the inspector.
        if (!ApplicationController.Instance.IsTestNetwork || !initOnStart)
        {
            return;
        }

        NTHandlerServer.Init();
        // The socket is opened before the optional connect, because ConnectToServer takes its id.
        socketId = NTHandlerServer.SetupSocket(config);

        if (config.autoConnectToThisServer)
        {
            NTHandlerServer.ConnectToServer(config, socketId);
        }

        // Handlers are registered after the socket setup. EnableController registers them again
        // later.
        RegisterMessageHandlers();
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
        NTHandlerServer.CleanData();
    }

    public override void EnableController()
    {
        // The message handlers that a disable after a game removed come back.
        RegisterMessageHandlers();
        base.EnableController();
    }
    public override void DisableController()
    {
        // Unsubscribing and clearing the tables only when a game has run keeps a disable before
        // any game from unregistering handlers a second time.
        if(gameIsStarted)
        {
            CleanData();
        }

        base.DisableController();
    }

    protected override void ConnectToEvents()
    {
        GameControllerBase.OnPrepareToLoadGameLevel += OnPrepareToLoadGameLevel;
        GameControllerBase.OnGameStarted += OnGameStarted;

        base.ConnectToEvents();
    }
    protected override void DisconnectFromEvents()
    {
        GameControllerBase.OnPrepareToLoadGameLevel -= OnPrepareToLoadGameLevel;
        GameControllerBase.OnGameStarted -= OnGameStarted;

        base.DisconnectFromEvents();
    }

    /// <summary>
    /// Host-only game rules (auto-destroy at zero mass, splitting, damage, absorption damage, space
    /// limit, energy for kills) are switched on only on the host. Clients get these results through
    /// messages and turn on position lerp correction instead.
    /// </summary>
    private void UpdateGameFunctional()
    {
        DamageController.Instance.SetAutoDestroyAtNullMass(isHost);
        ConstellationDrawer.Instance?.EnableAutoUpdateData(isHost);

        // Different games controlls
        PhysicsController.Instance.EnableSpaceLimit = isHost;
        PhysicsController.Instance.PositionLerpCorrection = !isHost;

        DamageController.Instance?.EnableSplitObjects(isHost);
        DamageController.Instance?.EnableDamage(isHost);
        AbsorbtionController.Instance?.EnableAbsorbtionDamage(isHost);

        EnergyController.Instance?.Enable_GetEnergyByKill(IsHost);
    }

    // MESSAGE HANDLERS

    private void RegisterMessageHandler(short msgId, NetMessageHandler handler)
    {
        // A null handler or an id that is already present is ignored, so the first handler
        // registered for an id stays.
        if (handler == null || _handlers.ContainsKey(msgId))
        {
            return;
        }

        _handlers.Add(msgId, handler);
    }
    public void ShowCurrentGameVariant()
    {
        uint variantId = 0;
        // When standartVariant is set, the label shows 0 instead of the selected variant's id.
        if (!standartVariant)
        {
            variantId = GetSelectedGameVariant().Id;
        }
        UIMultiplayer.Instance.txt_gameVariant.text = "game variant: " + variantId;
    }

    private void RegisterMessageHandlers()
    {
        // Unregistering first means every call to this method ends with just the set below,
        // whether it runs from Start or from EnableController.
        UnRegisterMessageHandlers();

        // server handlers
        NTHandlerServer.RegisterMessageHandler((short)RPC.Client_CreatePlayObject, Receive_Client_CreateObject);
        NTHandlerServer.RegisterMessageHandler((short)RPC.Client_ObjectIsNull, Receive_Client_ObjectIsNull);
        NTHandlerServer.RegisterMessageHandler((short)RPC.Client_GetConstellations, Receive_Client_GetConstellations);

        // client handlers
        NTHandlerServer.RegisterMessageHandler((short)RPC.Host_CreatePlayObject, Receive_Host_CreateObject);
        NTHandlerServer.RegisterMessageHandler((short)RPC.Host_KillObject, Receive_Host_KillObject);
        NTHandlerServer.RegisterMessageHandler((short)RPC.Host_UpdateObjectMass, Receive_Host_UpdateObjectMass);
        NTHandlerServer.RegisterMessageHandler((short)RPC.Host_UpdateObjectPosition, Receive_Host_UpdateObjectPosition);
        NTHandlerServer.RegisterMessageHandler((short)RPC.Host_UpdateConstellations, Receive_Host_UpdateConstellations);
        NTHandlerServer.RegisterMessageHandler((short)RPC.Host_OnPrepareToStartGame, Receive_Host_PrepareToStartGame);
        NTHandlerServer.RegisterMessageHandler((short)RPC.Host_RemoveObject, Receive_Host_RemoveObject);
        NTHandlerServer.RegisterMessageHandler((short)RPC.Host_GetDamage, Receive_Host_GetDamage);
        NTHandlerServer.RegisterMessageHandler((short)RPC.Host_GetEnergy, Receive_Host_GetEnergy);
    }

    /// <summary>
    /// The host tells clients to start first. On a client, this runs from
    /// Receive_Host_PrepareToStartGame, and the isHost check keeps it from sending the message
    /// again.
    /// </summary>
    public void StartGame() // without server check...
    {
        if (isHost)
        {
            Send_Host_PrepareToStartGame();
        }

        UpdateGameFunctional();

        // Both lookups use GetSelectedGameVariant, so maxPlayers, mapSize and the variant list
        // must give a non-null variant before a game starts.
        MapSizeData mapData = MapController.Instance.GetMapSize(GetSelectedGameVariant().MapSize);

        mapData.SetMaxPlayers((int)GetSelectedGameVariant().Players);

        List<Player> players = new List<Player>();

        // The second argument is IsHost for the first player and !IsHost for the second, so on any
        // peer exactly one of the two players gets true.
        Player player1 = new Player(PlayerControlType.Human, IsHost, PlayerState.WaitForPlay);
        player1.Name = "Host";
        players.Add(player1);

        Player player2 = new Player(PlayerControlType.Human, !IsHost, PlayerState.WaitForPlay);
        player2.Name = "Client";
        players.Add(player2);

        LevelController.Instance.NewNetworkGameLevel(players, mapData);

        Debug.Log("player1.Name: " + player1.Name + "; player2.Name: " + player2.Name);

        GameControllerBase.Instance?.StartGame();
    }
    public void UnRegisterMessageHandlers()
    {
        NTHandlerServer.UnregisterAllMessageHandlers();
    }

    // EVENT HANDLERS

    private void OnPrepareToLoadGameLevel()
    {
        Debug.Log("Network: OnPrepareToLoadGameLevel...");

        // These subscriptions match the unsubscriptions in CleanData one for one. Destroyed and
        // removed objects share one handler.
        PlayObject.OnNewPlayObjectCreated += OnNewPlayObjectCreated;
        ObjectLauncher.OnLaunchNewObject += OnLaunchNewObject;
        PlayObject.OnPlayObjectDestroyed += OnPlayObjectDestroyed;
        PlayObject.OnPlayObjectRemoved += OnPlayObjectDestroyed;
        PhysicObject.OnKilled += OnPlayObjectKilled;
        PhysicBody.OnMassChanged += OnUpdateBodyMass;
        ConstellationDrawer.OnUpdateConstellations += OnUpdateConstellations;

        PhysicObject.OnGetDamage += OnGetDamage;
        EnergyController.Instance.OnGetEnergyByKilledObject += OnGetEnergy;

        // From here UpdateMe starts sending corrections, and DisableController knows it must clean
        // up.
        gameIsStarted = true;
    }
    private void OnGameStarted()
    {

    }
    /// <summary>
    /// Unsubscribes everything OnPrepareToLoadGameLevel added, unregisters the message handlers,
    /// and replaces both dictionaries, so net ids and local ids from one game never reach the next.
    /// </summary>
    private void CleanData()
    {
        gameIsStarted = false;

        PlayObject.OnNewPlayObjectCreated -= OnNewPlayObjectCreated;
        ObjectLauncher.OnLaunchNewObject -= OnLaunchNewObject;
        PlayObject.OnPlayObjectDestroyed -= OnPlayObjectDestroyed;
        PlayObject.OnPlayObjectRemoved -= OnPlayObjectDestroyed;
        PhysicBody.OnMassChanged -= OnUpdateBodyMass;
        ConstellationDrawer.OnUpdateConstellations -= OnUpdateConstellations;
        PhysicObject.OnKilled -= OnPlayObjectKilled;
        PhysicObject.OnGetDamage -= OnGetDamage;
        // The energy controller may already be gone during teardown, so its event is detached only
        // if an instance exists.
        if (EnergyController.Instance != null)
        {
            EnergyController.Instance.OnGetEnergyByKilledObject -= OnGetEnergy;
        }

        UnRegisterMessageHandlers();

        _networkObjects = new Dictionary<uint, PhysicObject>();
        _objectsTemporaryData = new Dictionary<string, PhysicObject>();
    }
    /// <summary>
    /// Host-side throttle for mass changes: the first change sends a message and sets the shared
    /// timer, and changes on any body are dropped until UpdateMe brings the timer back to 0. The
    /// periodic CorrectObjectsMass covers changes that were dropped.
    /// </summary>
    private void OnUpdateBodyMass(PhysicBody body)
    {
        // HOST: send updating object's mass...

        if (!isHost)
        {
            return;
        }

        if (_updateMassCurTime > 0 || body == null)
            return;

        NetIdentifier netId = body.gameObject.GetComponent<NetIdentifier>();

        if (netId == null)
            return;

        _updateMassCurTime = updateMassFrequency;

        Send_Host_UpdateObjectMass(body.Obj, netId.Id);
    }
    private void OnPlayObjectDestroyed(PlayObject obj)
    {
        // HOST: send removing object command...

        if (obj == null)
            return;

        if (!isHost)
        {
            return;
        }

        NetIdentifier netId = obj.gameObject.GetComponent<NetIdentifier>();

        if (netId == null)
            return;

        // Only objects still in the table are announced. Taking the entry out first means a later
        // kill or removal event for the same object finds nothing and sends no second message.
        if (_networkObjects.ContainsKey(netId.Id))
        {
            _networkObjects.Remove(netId.Id);
        }
        else
        {
            return;
        }

        Send_Host_RemoveObject(netId.Id);
    }
    private void OnPlayObjectKilled(PhysicObject killer, PhysicObject obj, ObjectKillType killType)
    {
        // HOST: send killing object command...

        if (!isHost)
        {
            return;
        }

        // A null or unregistered killer gives id 0. The client then looks up 0, finds no destroyer
        // and passes null.
        uint objId = GetObjectNetId(obj);
        uint killerId = GetObjectNetId(killer);

        // The same remove-then-send rule as for destroyed objects, so a kill followed by a removal
        // of one object is broadcast only once.
        if (_networkObjects.ContainsKey(objId))
        {
            _networkObjects.Remove(objId);
        }
        else
        {
            return;
        }

        Send_Host_KillObject(objId, killerId, killType);
    }
    private void OnLaunchNewObject(PhysicObject obj)
    {
        // An object that already has a NetIdentifier has been registered on the network, so it is
        // not announced again.
        NetIdentifier netId = obj.gameObject.GetComponent<NetIdentifier>();
        if (netId != null)
        {
            return;
        }

        Debug.Log("Network: OnLaunchNewObject");

        // For a player Id of 0 and an object hash of 12345, this builds "012345". The string goes
        // into the create message and comes back in the host's reply.
        string localObjId = netPlayer.Id.ToString() + obj.GetHashCode();

        if (!_objectsTemporaryData.ContainsKey(localObjId))
        {
            _objectsTemporaryData.Add(localObjId, obj);
        }

        // The host gives the net id right away and broadcasts it. A client sends only the local id
        // and waits for the host's Host_CreatePlayObject reply, which holds the net id.
        if (isHost)
        {
            objectNetId++;
            while (_networkObjects.ContainsKey(objectNetId))
            {
                objectNetId++;
            }
            netId = obj.gameObject.AddComponent<NetIdentifier>();
            netId.SetId(objectNetId);

            _networkObjects.Add(objectNetId, obj);

            Send_Host_CreateObject(obj, localObjId, netId.Id);
        }
        else
        {
            Send_Client_CreateObject(obj, localObjId);
        }
    }
    /// <summary>
    /// Host-only path for objects created by the game itself rather than launched. An object that
    /// is not a PhysicObject is stored and sent as null by the "as" casts.
    /// </summary>
    private void OnNewPlayObjectCreated(PlayObject obj)
    {
        // HOST: new state => create net id and send state to everyone => add into dictionary

        if (!isHost)
        {
            return;
        }

        NetIdentifier netId = obj.gameObject.GetComponent<NetIdentifier>();

        if (netId != null)
        {
            return;
        }

        Debug.Log("Network: OnNewPlayObjectCreated");

        // create temp data
        string localObjId = netPlayer.Id.ToString() + obj.GetHashCode();

        if (!_objectsTemporaryData.ContainsKey(localObjId))
        {
            _objectsTemporaryData.Add(localObjId, obj as PhysicObject);
        }

        // Skips ids already in use, so an id stays unique even if objectNetId has fallen behind
        // entries added elsewhere.
        objectNetId++;
        while (_networkObjects.ContainsKey(objectNetId))
        {
            objectNetId++;
        }
        netId = obj.gameObject.AddComponent<NetIdentifier>();
        netId.SetId(objectNetId);

        Send_Host_CreateObject(obj as PhysicObject, localObjId, netId.Id);

        _networkObjects.Add(objectNetId, obj as PhysicObject);
    }
    /// <summary>
    /// Only the host sends constellations, and only while a drawer exists to read them from.
    /// </summary>
    private void OnUpdateConstellations()
    {
        if (!isHost || ConstellationDrawer.Instance == null)
        {
            return;
        }

        Send_Host_UpdateConstellations();
    }
    private void OnGetDamage(DamageData data)
    {
        if(!isHost)
        {
            return;
        }

        Send_Host_GetDamage(data);
    }
    /// <summary>
    /// The energy goes to the killer's team; clients show it only if that team is their own.
    /// </summary>
    private void OnGetEnergy(PhysicObject killer, PhysicObject obj, int energy)
    {
        if (!isHost || obj == null)
            return;

        Send_Host_GetEnergy(killer.team.TeamClass, obj.transform.position, energy);
    }

    public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
    {
        // Message text is decoded as ASCII, and the leading short message id is read from it to
        // pick the handler.
        string cleanData = Encoding.ASCII.GetString(data);

        NetReader reader = new NetReader(true, 0);
        short msgId = reader.ReadShort(cleanData);

        // Unknown ids are logged and dropped, not thrown.
        if (!_handlers.ContainsKey(msgId))
        {
            Debug.Log("unknown message id: " + msgId);
            return;
        }

        _handlers[msgId](new NetMessage(cleanData, senderId));
    }

    public override void UpdateMe()
    {
        base.UpdateMe();
        if (!IsEnabled)
            return;

        // Polling runs every enabled frame, even before a game starts, so
        // Host_OnPrepareToStartGame and create messages can arrive.
        NTHandlerServer.ListenNetwork();

        if (!gameIsStarted)
            return;

        // HOST SEND DATA TO CLIENTS

        if (isHost)
        {
            // The timer starts at 0, so the first correction goes out on the first frame after the
            // game starts, and then once per period.
            if (_updatePosCurTime <= 0)
            {
                _updatePosCurTime = updatePositionFrequency;

                CorrectObjectsPosition();
                CorrectObjectsMass();
            }
            _updatePosCurTime -= Time.deltaTime;
            _updateMassCurTime -= Time.deltaTime;

            // Clamped so OnUpdateBodyMass sees 0 again once the throttle time is over.
            if (_updateMassCurTime < 0)
            { 
                _updateMassCurTime = 0;
            }
        }
    }

    //================================================================================================
    // HOST SENDING NETWORK MESSAGES METHODS
    //================================================================================================

    private void CorrectObjectsPosition()
    {
        // Every registered object gets a position update over the UDP channel. An entry whose
        // object has been destroyed (compares equal to null) causes a remove message instead, and
        // since the entry stays in the table, that message is sent again each cycle.
        foreach(KeyValuePair<uint,PhysicObject>  obj in _networkObjects)
        {
            if (obj.Value != null)
            {
                Send_Host_UpdateObjectPosition(obj.Value, obj.Key);
            }
            else
            {
                Send_Host_RemoveObject(obj.Key);
            }
        }
    }
    private void CorrectObjectsMass()
    {
        foreach (KeyValuePair<uint,PhysicObject> obj in _networkObjects)
        {
            if (obj.Value != null)
                Send_Host_UpdateObjectMass(obj.Value, obj.Key);
        }
    }

    /// <summary>
    /// Field order here (local id, net id, type, team class, mass, position, acting force, acting
    /// move) must match the read order in Receive_Host_CreateObject. Creation, kill, removal and
    /// other one-off events use the TCP channel, while periodic corrections use UDP.
    /// </summary>
    private void Send_Host_CreateObject(PhysicObject obj, string localId, uint netId, string senderId = "null")
    {
        Debug.Log("Send_Host_CreateObject. localId: " + localId + "; netId: " + netId);

        NetWriter writer = new NetWriter();

        writer.StartMessage((short)RPC.Host_CreatePlayObject);
        writer.Write(localId);
        writer.Write(netId);

        writer.Write((short)obj.Type);
        writer.Write((short)obj.team.TeamClass);
        writer.Write(obj.Body.Mass);
        writer.Write(obj.Body.transform.position);
        writer.Write(obj.Body.ActingForce);
        writer.Write(obj.Body.ActingMove);

        writer.EndMessage();

        Debug.Log("Send_Host_CreateObject MESSAGE: " + writer.GetData);

        NTHandlerServer.SendMessageToAll(writer.GetData, ServerConfig.tcpChannel);
    }
    private void Send_Host_KillObject(uint netId, uint destroyer_NetId, ObjectKillType killType, string senderId = "null")
    {
        NetWriter writer = new NetWriter();

        writer.StartMessage((short)RPC.Host_KillObject);
        writer.Write(netId);
        writer.Write(destroyer_NetId);
        writer.Write((int)killType);
        writer.EndMessage();

        Debug.Log("Send_Host_KillObject MESSAGE: " + writer.GetData);

        NTHandlerServer.SendMessageToAll(writer.GetData, ServerConfig.tcpChannel);
    }
    private void Send_Host_RemoveObject(uint netId, string senderId = "null")
    {
        NetWriter writer = new NetWriter();

        writer.StartMessage((short)RPC.Host_RemoveObject);
        writer.Write(netId);
        writer.EndMessage();

        Debug.Log("Send_Host_RemoveObject MESSAGE: " + writer.GetData);

        NTHandlerServer.SendMessageToAll(writer.GetData, ServerConfig.tcpChannel);
    }
    /// <summary>
    /// Sent often and repeated every period, so the UDP channel is used and a lost update is
    /// replaced by the next one.
    /// </summary>
    private void Send_Host_UpdateObjectPosition(PhysicObject obj, uint netId)
    {
        NetWriter writer = new NetWriter();

        writer.StartMessage((short)RPC.Host_UpdateObjectPosition);
        writer.Write(netId);

        writer.Write(obj.transform.position);
        writer.Write(obj.Body.ActingForce);
        writer.Write(obj.Body.ActingMove);

        writer.EndMessage();

        NTHandlerServer.SendMessageToAll(writer.GetData, ServerConfig.udpChannel);
    }
    private void Send_Host_UpdateObjectMass(PhysicObject obj, uint netId)
    {
        NetWriter writer = new NetWriter();

        writer.StartMessage((short)RPC.Host_UpdateObjectMass);
        writer.Write(netId);
        writer.Write(obj.Body.Mass);

        writer.EndMessage();

        NTHandlerServer.SendMessageToAll(writer.GetData, ServerConfig.udpChannel);
    }
    /// <summary>
    /// Writes the pair count, then each connector net id followed by its linked net id. An end with
    /// no NetIdentifier is sent as 0, and the client cannot resolve 0.
    /// </summary>
    private void Send_Host_UpdateConstellations()
    {
        NetWriter writer = new NetWriter();

        writer.StartMessage((short)RPC.Host_UpdateConstellations);

        List<uint> connectors_netId = new List<uint>();
        List<uint> linked_netId = new List<uint>();

        foreach (KeyValuePair<int, ConstellationUnitData> unitData in ConstellationDrawer.Instance.GetUnitsData())
        {
            ConstellationUnitData data = unitData.Value;

            NetIdentifier netId_connector = data.connector?.GetComponent<NetIdentifier>();
            NetIdentifier netId_objectToConnect = data.objectToConnect?.GetComponent<NetIdentifier>();

            uint id_connectorNet = netId_connector != null ? netId_connector.Id : 0;
            uint id_objToConnectNet = netId_objectToConnect != null ? netId_objectToConnect.Id : 0;

            Debug.Log("Send_Host_UpdateConstellations: netId_connector - " + id_connectorNet + "; netId_objectToConnect - " + id_objToConnectNet + ";");

            connectors_netId.Add(id_connectorNet);
            linked_netId.Add(id_objToConnectNet);
        }

        // The count is written before the pairs because the client reads exactly this many pairs
        // back.
        writer.Write(connectors_netId.Count);

        for(int i = 0; i < connectors_netId.Count; i++)
        {
            writer.Write(connectors_netId[i]);
            writer.Write(linked_netId[i]);
        }

        writer.EndMessage();

        NTHandlerServer.SendMessageToAll(writer.GetData, ServerConfig.tcpChannel);
    }
    private void Send_Host_GetDamage(DamageData data)
    {
        NetIdentifier senderNetId = data.sender.GetComponent<NetIdentifier>();
        NetIdentifier receiverNetId = data.receiver.GetComponent<NetIdentifier>();

        // NetIdentifier is a Unity object, so its implicit bool check covers both a missing
        // component and a destroyed one, and either gives id 0.
        uint senderId = senderNetId ? senderNetId.Id : 0;
        uint receiverId =  receiverNetId ? receiverNetId.Id : 0;

        Vector3 pos = data.receiver.transform.position;

        // Damage is cut to an int for the wire, so 12.7 is sent as 12.
        int totalDamage = (int)data.totalDamage;

        NetWriter writer = new NetWriter();

        writer.StartMessage((short)RPC.Host_GetDamage);
        writer.Write(senderId);
        writer.Write(receiverId);
        writer.Write(pos);
        writer.Write(totalDamage);
        writer.EndMessage();

        NTHandlerServer.SendMessageToAll(writer.GetData, ServerConfig.tcpChannel);
    }
    private void Send_Host_PrepareToStartGame()
    {
        Debug.Log("Send_Host_PrepareToStartGame");

        NetWriter writer = new NetWriter();

        writer.StartMessage((short)RPC.Host_OnPrepareToStartGame);
        writer.EndMessage();

        NTHandlerServer.SendMessageToAll(writer.GetData, ServerConfig.tcpChannel);
    }
    private void Send_Host_GetEnergy(TeamClass killerTeam, Vector3 pos, int energy)
    {
        NetWriter writer = new NetWriter();

        writer.StartMessage((short)RPC.Host_GetEnergy);
        // The team is sent as its int enum value and compared on the client against the local
        // player's team class.
        writer.Write((int)killerTeam);
        writer.Write(pos);
        writer.Write(energy);
        writer.EndMessage();

        NTHandlerServer.SendMessageToAll(writer.GetData, ServerConfig.tcpChannel);
    }

    //================================================================================================
    // CLIENT SENDING NETWORK MESSAGES METHODS
    //================================================================================================

    private void Send_Client_CreateObject(PhysicObject obj, string localId)
    {
        // No net id exists yet. The host makes one and echoes localId back, so this client can
        // match the reply in _objectsTemporaryData.
        Debug.Log("Send_Client_CreateObject. localId: " + localId);

        NetWriter writer = new NetWriter();

        writer.StartMessage((short)RPC.Client_CreatePlayObject);
        writer.Write(localId);

        writer.Write((short)obj.Type);
        writer.Write((short)obj.team.TeamClass);
        writer.Write(obj.Body.Mass);
        writer.Write(obj.Body.transform.position);
        writer.Write(obj.Body.ActingForce);
        writer.Write(obj.Body.ActingMove);

        writer.EndMessage();

        Debug.Log("Send_Client_CreateObject MESSAGE: " + writer.GetData);

        // Broadcast to everyone, but only the host acts on it, because the handler returns at once
        // on non-hosts.
        NTHandlerServer.SendMessageToAll(writer.GetData, ServerConfig.tcpChannel);
    }
    /// <summary>
    /// Sent when a client gets an update for a net id it doesn't know; the host answers with a full
    /// create message.
    /// </summary>
    private void Send_Client_ObjectIsNull(uint netId)
    {
        Debug.Log("Send_Client_ObjectIsNull. netId: " + netId);

        NetWriter writer = new NetWriter();

        writer.StartMessage((short)RPC.Client_ObjectIsNull);
        writer.Write(netId);
        writer.EndMessage();

        Debug.Log("Send_Client_ObjectIsNull MESSAGE: " + writer.GetData);

        NTHandlerServer.SendMessageToAll(writer.GetData, ServerConfig.tcpChannel);
    }
    private void Send_Client_GetConstellations()
    {
        NetWriter writer = new NetWriter();

        writer.StartMessage((short)RPC.Client_GetConstellations);
        writer.EndMessage();

        NTHandlerServer.SendMessageToAll(writer.GetData, ServerConfig.tcpChannel);
    }

    private void Send_RemovePlayerFromRoom()
    {

    }
    private void Send_UpdateLevelSlots()
    {

    }

    //================================================================================================
    // HOST MESSAGES HANDLERS METHODS
    //================================================================================================

    private void Receive_Host_PrepareToStartGame(NetMessageTEST message)
    {
        // The host starts its own game in StartGame and only sends this message, so it ignores the
        // message here.
        if(isHost)
        {
            return;
        }

        Debug.Log("OnPrepareToLoadGameLevel");

        StartGame();
    }
    private void Receive_Host_CreateObject(NetMessageTEST message)
    {
        if (isHost)
        {
            return;
        }

        // Reads must follow the write order of Send_Host_CreateObject exactly, because each read
        // moves on through the same message text.
        NetReader reader = new NetReader(false, 0);

        string tempId = reader.ReadString(message.data);
        uint netId = reader.ReadUInt(message.data);
        PlayObjectType type = PlayObject.GetTypeById(reader.ReadShort(message.data));
        Team team = TeamController.Instance.GetTeamByTeamClassId(reader.ReadShort(message.data));
        float mass = reader.ReadFloat(message.data);
        Vector3 pos = reader.ReadVector3(message.data);
        Vector2 force = reader.ReadVector2(message.data);
        Vector3 impulse = reader.ReadVector3(message.data);

        Debug.Log("Receive_Host_CreateObject. localId: " + tempId + "; netId: " + netId);

        PhysicObject newObj = null;

        // An unknown net id is resolved in one of two ways. If this client launched the object,
        // the echoed local id finds it in temporary data. Otherwise a new copy is spawned with the
        // host's net id.
        if (!_networkObjects.ContainsKey(netId))
        {
            // if object IS NOT FOUND BY NET ID

            if (_objectsTemporaryData.ContainsKey(tempId))
            {
                // try finding object in temporary data (created by this clien)
                newObj = _objectsTemporaryData[tempId];
            }
            else
            {
                // create new object when it's create by other client...  (otherClient_netId > this_netId)
                newObj = Spawner.Network_SpawnPhysicObject(type, team, pos, mass ,netId, true); // way is const

                // Replies to Client_ObjectIsNull carry the local id "null", which is not stored,
                // so several such replies cannot collide on one key.
                if (tempId != "null")
                {
                    _objectsTemporaryData.Add(tempId, newObj);
                }
            }

            _networkObjects.Add(netId, newObj);

            // A newly seen object of the constellation object type makes the client ask the host
            // for the full constellation data.
            if(type == ConstellationDrawer.Instance.GetObjectType())
            {
                Send_Client_GetConstellations();
            }
        }
        else
        {
            // if OBJECT IS FOUND by network id...

            newObj = _networkObjects[netId];
        }

        // A stored object may be null (destroyed, or a non-PhysicObject from the host), so the
        // physics correction below is skipped for it.
        if (newObj == null)
        {
            return;
        }

        // The gap is applied as a correction force, not by moving the object. For a host position
        // (5,0,0) and a local one (3,0,0), the correction is (2,0,0). The impulse (3,4,0) is
        // applied as direction (0.6,0.8,0) with magnitude 5.
        Vector3 errorPos = (pos - newObj.transform.position);
        newObj.Body.CorrectionForce = errorPos;
        newObj.Body.SetForce(force);
        newObj.Body.Move(impulse.normalized, impulse.magnitude);
    }
    private void Receive_Host_RemoveObject(NetMessageTEST message)
    {
        if (isHost)
        {
            return;
        }

        NetReader reader = new NetReader(false, 0);

        uint netId = reader.ReadUInt(message.data);

        Debug.Log("Receive_Host_CreateObject. netId: " + netId);

        if (!_networkObjects.ContainsKey(netId))
        {
            return;
        }

        PhysicObject obj = _networkObjects[netId];
        // The entry is taken out before the null check, so a destroyed object's stale entry is
        // cleared as well.
        _networkObjects.Remove(netId);

        if (obj == null)
        {
            return;
        }

        obj.Destroy();
    }
    private void Receive_Host_KillObject(NetMessageTEST message)
    {
        if (isHost)
        {
            return;
        }

        NetReader reader = new NetReader(false, 0);
        uint netId = reader.ReadUInt(message.data);
        uint destroyerNetId = reader.ReadUInt(message.data);
        int killType = reader.ReadInt(message.data);

        PhysicObject obj = _networkObjects.ContainsKey(netId) ? _networkObjects[netId] : null;
        // The destroyer may be unknown, or id 0, and is then passed to Kill as null.
        PhysicObject destroyer = _networkObjects.ContainsKey(destroyerNetId) ? _networkObjects[destroyerNetId] : null;

        if (obj == null)
        {
            return;
        }

        obj?.Kill(destroyer, PhysicObject.GetKillType(killType), true);
    }

    private void Receive_Host_UpdateObjectPosition(NetMessageTEST message)
    {
        if (isHost)
        {
            return;
        }

        NetReader reader = new NetReader(false, 0);
        uint netId = reader.ReadUInt(message.data);
        Vector3 pos = reader.ReadVector3(message.data);
        Vector2 force = reader.ReadVector2(message.data);
        Vector3 impulse = reader.ReadVector3(message.data);

        // A net id this client doesn't know is reported back, so the host resends the full create
        // message and later updates can apply.
        if (!_networkObjects.ContainsKey(netId))
        {
            Debug.Log("Receive_Host_UpdateObjectPosition: Object is NOT FOUND. net id: " + netId);
            Send_Client_ObjectIsNull(netId);
            return;
        }

        PhysicObject obj = _networkObjects[netId];

        if(obj == null)
        {
            return;
        }

        Vector3 errorPos = (pos - obj.transform.position);
        obj.Body.CorrectionForce = errorPos;

        obj.Body.SetForce(force);
        obj.Body.Move(impulse.normalized, impulse.magnitude);
    }
    private void Receive_Host_UpdateObjectMass(NetMessageTEST message)
    {
        if (isHost)
        {
            return;
        }

        NetReader reader = new NetReader(false, 0);
        uint netId = reader.ReadUInt(message.data);
        float mass = reader.ReadFloat(message.data);

        // Masses of zero or below are ignored, so a correction never sets a non-positive mass.
        if (mass <= 0)
            return;

        if (!_networkObjects.ContainsKey(netId))
        {
            Debug.Log("Receive_Host_UpdateObjectMass: Object is NOT FOUND. net id: " + netId);
            Send_Client_ObjectIsNull(netId);
            return;
        }

        PhysicObject obj = _networkObjects[netId];

        if (obj == null)
        {
            return;
        }

        obj.Body.Mass = mass;
    }
    private void Receive_Host_UpdateConstellations(NetMessageTEST message)
    {
        if (isHost)
        {
            return;
        }

        Debug.Log("Receive_Host_UpdateConstellations...");

        NetReader reader = new NetReader(false, 0);
        int count = reader.ReadInt(message.data);

        // The constellation set is rebuilt from scratch on each message. A count of 0 gives an
        // empty set, which still goes to the drawer.
        Dictionary<int, ConstellationUnitData> receivedUnitData = new Dictionary<int, ConstellationUnitData>();
        for (int i = 0; i < count; i++)
        {
            uint connectorId = reader.ReadUInt(message.data);
            uint linkedId = reader.ReadUInt(message.data);

            PhysicObject connector = null;
            PhysicObject linked = null;

            if (!_networkObjects.ContainsKey(connectorId))
            {
                Send_Client_ObjectIsNull(connectorId);
            }
            else
            {
                connector = _networkObjects[connectorId];
            }

            if (!_networkObjects.ContainsKey(linkedId))
            {
                Send_Client_ObjectIsNull(linkedId);
            }
            else
            {
                linked = _networkObjects[linkedId];
            }

            // A pair with an unresolved end is dropped. Missing ids were already requested above,
            // and the host sends fresh data when the drawer raises its next constellation update
            // event.
            if (linked == null || connector == null)
            {
                Debug.Log("Error create constellation unit: objects is not found");
            }
            else
            {
                ConstellationUnitData unitData = new ConstellationUnitData(connector, linked);
                receivedUnitData.Add(unitData.GetHashCode(), unitData);
            }
        }

        ConstellationDrawer.Instance?.UpdateConstellationData(receivedUnitData);
    }
    private void Receive_Host_GetEnergy(NetMessageTEST message)
    {
        if(IsHost)
        {
            return;
        }

        NetReader reader = new NetReader(false, 0);

        int killerTeam = reader.ReadInt(message.data);
        Vector3 pos = reader.ReadVector3(message.data);
        int energy = reader.ReadInt(message.data);

        Player localPlayer = PlayerController.Instance?.GetLocalPlayer();

        // Only the player whose team made the kill sees the energy popup. The check is skipped if
        // there is no local player.
        if (localPlayer == null || (int)localPlayer.GetTeam().TeamClass != killerTeam)
        {
            return;
        }

        // show energy data UI...
        UIGame.Instance?.ShowEnergyByKilledObject(pos, energy);
    }
    /// <summary>
    /// Unlike the other host messages, this handler has no isHost check, so any peer that gets the
    /// message shows the popup.
    /// </summary>
    private void Receive_Host_GetDamage(NetMessageTEST message)
    {
        NetReader reader = new NetReader(false, 0);
        uint senderId = reader.ReadUInt(message.data);
        uint receiverId = reader.ReadUInt(message.data);
        Vector3 pos = reader.ReadVector3(message.data);
        int totalDamage = reader.ReadInt(message.data);

        if(!_networkObjects.ContainsKey(receiverId))
        {
            return;
        }

        PhysicObject receiver = _networkObjects[receiverId];

        // Damage popups are shown only when the receiver is a StarGiant.
        if (receiver == null || receiver.Type != PlayObjectType.StarGiant)
        {
            return;
        }

        UIGame.Instance?.ShowDamage(pos, totalDamage);

    }

    //================================================================================================
    // CLIENT MESSAGES HANDLERS METHODS
    //================================================================================================

    private void Receive_Client_CreateObject(NetMessageTEST message)
    {
        // Host-side reply to a client launch.
        if (!isHost)
        {
            return;
        }

        NetReader reader = new NetReader(false, 0);

        string localId = reader.ReadString(message.data);
        PlayObjectType type = PlayObject.GetTypeById(reader.ReadShort(message.data));
        Team team = TeamController.Instance.GetTeamByTeamClassId(reader.ReadShort(message.data));
        float mass = reader.ReadFloat(message.data);
        Vector3 pos = reader.ReadVector3(message.data);
        Vector2 force = reader.ReadVector2(message.data);
        Vector3 impulse = reader.ReadVector3(message.data);

        Debug.Log("Receive_Client_CreateObject. localId: " + localId);

        // Check: can host create next object (he create own)?...
        if (_objectsTemporaryData.ContainsKey(localId))
        {
            return;
        }

        // generate new net id
        objectNetId++;
        while (_networkObjects.ContainsKey(objectNetId))
        {
            objectNetId++;
        }

        // create OLD client object on HOST
        PhysicObject obj = Spawner.Network_SpawnPhysicObject(type, team, pos, mass, objectNetId, true);

        // The client's local id is stored on the host too, so a repeat of the same request is
        // caught by the check above.
        _objectsTemporaryData.Add(localId, obj);

        obj.Body.SetForce(force);
        obj.Body.Move(impulse.normalized, impulse.magnitude);

        _networkObjects.Add(objectNetId, obj);

        // Broadcasting with the client's local id lets the sender match the new net id to its own
        // object, while the other clients spawn a copy.
        Send_Host_CreateObject(obj, localId, objectNetId);
    }
    private void Receive_Client_ObjectIsNull(NetMessageTEST message)
    {
        if (!isHost)
        {
            return;
        }

        NetReader reader = new NetReader(false, 0);
        uint netId = reader.ReadUInt(message.data);

        Debug.Log("Receive_Client_ObjectIsNull. netId: " + netId);

        if (!_networkObjects.ContainsKey(netId))
        {
            Debug.Log("Receive_Client_ObjectIsNull. netId: " + netId + " - IS NOT FOUND ON HOST DATA");
            return;
        }

        PhysicObject obj = _networkObjects[netId];
        if (obj == null)
        {
            return;
        }

        // Sent with local id "null", so the asking client spawns or finds the object only by net
        // id and adds no temporary entry.
        Send_Host_CreateObject(obj, "null", netId);
    }
    /// <summary>
    /// Answers a client that has just seen a constellation object with the full current pair list.
    /// </summary>
    private void Receive_Client_GetConstellations(NetMessageTEST message)
    {
        if (!isHost)
        {
            return;
        }

        Send_Host_UpdateConstellations();
    }
}
