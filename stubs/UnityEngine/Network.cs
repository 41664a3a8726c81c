// Stand-in for Unity's old networking (Network, NetworkView, RPCs, BitStream, MasterServer) over TCP on this
// machine: copies of the game talk over 127.0.0.1, the server relays as Unity's did, and the master server's host
// list is a folder that every copy shares. Messages are handled on the main thread, once a frame.
// Wire: each message is an int32 length, then its kind (Msg) and fields; Rpc, Instantiate, Destroy and State start
// with sender, time, view, mode, target and group, so that the server routes and buffers them without reading on.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum RPCMode { Server = 0, Others = 1, All = 2, OthersBuffered = 5, AllBuffered = 6 }
	public enum NetworkPeerType { Disconnected, Server, Client, Connecting }
	public enum NetworkConnectionError { NoError = 0, CreateSocketOrThreadFailure = -2, ConnectionFailed = 15, TooManyConnectedPlayers = 18, ConnectionBanned = 22, InvalidPassword = 23 }
	public enum NetworkStateSynchronization { Off, ReliableDeltaCompressed, Unreliable }
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
	public enum MasterServerEvent { RegistrationSucceeded = 3, HostListReceived = 4 }
	public enum ConnectionTesterStatus { Error = -2, Undetermined = -1, PublicIPIsConnectable = 2, PublicIPPortBlocked, PublicIPNoServerStarted, LimitedNATPunchthroughPortRestricted, LimitedNATPunchthroughSymmetric, NATpunchthroughFullCone, NATpunchthroughAddressRestrictedCone }

	public struct NetworkPlayer
	{
		internal int index;
		internal NetworkPlayer(int i) { index = i; }
		public string ipAddress { get { return "127.0.0.1"; } }
		public string externalIP { get { return ipAddress; } }
		public int port { get { return Network.Known(index).port; } }
		public string guid { get { return Network.Known(index).guid; } }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
		public override bool Equals(object o) { return o is NetworkPlayer p && p == this; }
		public override int GetHashCode() { return index; }
		public override string ToString() { return index.ToString(); }
	}

	/// n < 0: a scene view (the server's), n > 0: allocated by player n / 1000000, 0: unassigned.
	public struct NetworkViewID
	{
		internal int n;
		internal NetworkViewID(int id) { n = id; }
		public static NetworkViewID unassigned { get { return default(NetworkViewID); } }
		public bool isMine { get { return n < 0 ? !Network.isClient : n > 0 && n / 1000000 == Network.myIndex; } }
		public NetworkPlayer owner { get { return new NetworkPlayer(Math.Max(n, 0) / 1000000); } }
		public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.n == b.n; }
		public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.n != b.n; }
		public override bool Equals(object o) { return o is NetworkViewID v && v == this; }
		public override int GetHashCode() { return n; }
		public override string ToString() { return n < 0 ? "SceneID: " + -n + " Level Prefix: 0" : "AllocatedID: " + n; }
	}

	public struct NetworkMessageInfo
	{
		internal NetworkMessageInfo(int from, double time, NetworkView view) { sender = new NetworkPlayer(from); timestamp = time; networkView = view; }
		public NetworkPlayer sender { get; }
		public double timestamp { get; }
		public NetworkView networkView { get; }
	}

	/// <summary>
	/// Only bool, float and Vector3 can be serialized here. Unity's BitStream also takes int,
	/// short, char, Quaternion, NetworkPlayer and NetworkViewID.
	/// </summary>
	public sealed class BitStream
	{
		readonly BinaryWriter w; readonly BinaryReader r;
		internal BitStream(BinaryWriter writer, BinaryReader reader) { w = writer; r = reader; }
		public bool isWriting { get { return w != null; } }
		public void Serialize(ref bool v) { if (w != null) w.Write(v); else v = r.ReadBoolean(); }
		public void Serialize(ref float v) { if (w != null) w.Write(v); else v = r.ReadSingle(); }
		public void Serialize(ref Vector3 v) { Serialize(ref v.x); Serialize(ref v.y); Serialize(ref v.z); }
	}

	public sealed class HostData
	{
		public bool useNat, passwordProtected;
		public string gameType, gameName, comment, guid;
		public int connectedPlayers, playerLimit, port;
		public string[] ip;
	}

	public sealed class NetworkView : Behaviour
	{
		internal NetworkViewID vid;
		internal int group;
		public Component observed;
		public NetworkStateSynchronization stateSynchronization = NetworkStateSynchronization.ReliableDeltaCompressed;
		public NetworkViewID viewID { get { return vid; } }
		public bool isMine { get { return vid.isMine; } }
		public NetworkPlayer owner { get { return vid.owner; } }
		public static NetworkView Find(NetworkViewID id) { return Network.views.TryGetValue(id.n, out var v) ? v : null; }
		public void RPC(string name, RPCMode mode, params object[] args) { Network.SendRPC(this, name, (int)mode, -1, args); }
		public void RPC(string name, NetworkPlayer target, params object[] args) { Network.SendRPC(this, name, 0, target.index, args); }
		// Views woken while a level is built get scene ids in order of creation, the same in every copy.
		internal override void Awakened()
		{
			if (Find(vid)) vid = default(NetworkViewID);
			if (vid.n == 0 && Network.sceneBuild) vid = new NetworkViewID(-++Network.sceneIds);
			if (vid.n != 0) Network.views[vid.n] = this;
		}
		internal override void Destroyed() { if (Find(vid) == this) Network.views.Remove(vid.n); }
	}

	public static class Network
	{
		enum Msg : byte { Hello, Accept, Reject, Bye, Ping, Pong, Rpc, Instantiate, Destroy, State }
		sealed class Peer { internal TcpClient tcp; internal int index, port, ping = -1; internal string guid; internal bool dead; }
		sealed class Buffered { internal int sender, view, group; internal byte[] msg; }

		internal static readonly Dictionary<int, NetworkView> views = new Dictionary<int, NetworkView>();
		internal static readonly string myGuid = ((ulong)new System.Random().NextInt64()).ToString();
		internal static bool sceneBuild, nat;
		internal static int sceneIds, myIndex, listenPort;
		internal static readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
		static readonly List<Peer> peers = new List<Peer>();
		static readonly List<Buffered> buffer = new List<Buffered>();
		static TcpListener listener;
		static Peer server;
		static int nextIndex, nextViewId;
		static float nextSend, nextPing;
		static Task<ConnectionTesterStatus> test;

#pragma warning disable CA2255
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Hook()
		{
			Engine.LevelLoading += () => { sceneBuild = true; sceneIds = 0; };
			Engine.BeforeFrame += Pump;
			AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (isServer) MasterServer.UnregisterHost(); Close(); };
		}

		public static NetworkPeerType peerType { get; private set; }
		public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return peerType == NetworkPeerType.Client; } }
		public static NetworkPlayer player { get { return new NetworkPlayer(myIndex); } }
		public static NetworkPlayer[] connections { get { return peers.Select(p => new NetworkPlayer(p.index)).ToArray(); } }
		public static int maxConnections { get; set; }
		public static string incomingPassword { get; set; } = "";
		public static float sendRate { get; set; } = 15;
		/// <summary>
		/// Unity uses these to reach its NAT facilitator. Nothing in this stub reads them.
		/// </summary>
		public static string natFacilitatorIP { get; set; }
		public static int natFacilitatorPort { get; set; }
		/// <summary>
		/// This does nothing here. Unity's version turns on encryption of the session's traffic.
		/// </summary>
		public static void InitializeSecurity() { }
		// Every copy is reached directly on 127.0.0.1: no NAT stands between them.
		public static bool HavePublicAddress() { return true; }
		public static ConnectionTesterStatus TestConnectionNAT() { return TestConnection(); }
		/// <summary>
		/// This only checks that a socket on this machine accepts a connection, and it keeps that
		/// first answer for good. Unity's version asks a connection tester outside the machine
		/// about NAT and open ports.
		/// </summary>
		public static ConnectionTesterStatus TestConnection()
		{
			test = test ?? Task.Run(() =>
			{
				try
				{
					var l = new TcpListener(IPAddress.Loopback, 0); l.Start();
					using (var c = new TcpClient()) { c.Connect(IPAddress.Loopback, ((IPEndPoint)l.LocalEndpoint).Port); l.AcceptTcpClient().Close(); }
					l.Stop();
					return ConnectionTesterStatus.PublicIPIsConnectable;
				}
				catch { return ConnectionTesterStatus.Error; }
			});
			return test.IsCompleted ? test.Result : ConnectionTesterStatus.Undetermined;
		}
		public static int GetAveragePing(NetworkPlayer p) { return peers.FirstOrDefault(x => x.index == p.index)?.ping ?? -1; }
		internal static (int port, string guid) Known(int i)
		{
			return i == myIndex ? (listener != null ? listenPort : ((IPEndPoint)server?.tcp.Client.LocalEndPoint)?.Port ?? 0, myGuid)
				: peers.Where(p => p.index == i).Select(p => (p.port, p.guid)).FirstOrDefault();
		}

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			try { listener = new TcpListener(IPAddress.Loopback, listenPort); listener.Start(); }
			catch (SocketException)
			{
				listener = null;
				Debug.LogError("Failed to initialize network interface. Is the listen port already in use?");
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			maxConnections = connections; Network.listenPort = listenPort; nat = useNat;
			peerType = NetworkPeerType.Server; myIndex = nextIndex = 0;
			var l = listener;
			new Thread(() =>
			{
				try { for (;;) { var c = l.AcceptTcpClient(); c.NoDelay = true; Listen(new Peer { tcp = c, port = ((IPEndPoint)c.Client.RemoteEndPoint).Port }); } }
				catch { }
			}) { IsBackground = true }.Start();
			inbox.Enqueue(() => Engine.Broadcast("OnServerInitialized", null));
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(HostData host, string password = "") { return Connect(host.ip[0], host.port, password); }
		public static NetworkConnectionError Connect(string guid, string password = "")
		{
			var host = MasterServer.Listings().FirstOrDefault(h => h.guid == guid);
			if (host != null) return Connect(host, password);
			inbox.Enqueue(() => Engine.Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed));
			return NetworkConnectionError.ConnectionFailed;
		}
		public static NetworkConnectionError Connect(string ip, int port, string password = "")
		{
			var p = server = new Peer { tcp = new TcpClient { NoDelay = true }, port = port };
			peerType = NetworkPeerType.Connecting;
			Task.Run(() => p.tcp.Connect(ip, port)).ContinueWith(t => inbox.Enqueue(() =>
			{
				if (p.dead || p != server) return;
				if (t.IsFaulted) { Fail(NetworkConnectionError.ConnectionFailed); return; }
				Listen(p);
				Send(p, Write(Msg.Hello, w => { w.Write(password ?? ""); w.Write(myGuid); }));
			}));
			return NetworkConnectionError.NoError;
		}

		/// <summary>
		/// The timeout is ignored here. In Unity it is how many milliseconds to wait while the
		/// other side is told of the disconnect.
		/// </summary>
		public static void Disconnect(int timeout = 200)
		{
			var was = peerType;
			if (was == NetworkPeerType.Disconnected) return;
			foreach (var p in peers) Send(p, Write(Msg.Bye, w => { }));
			if (was == NetworkPeerType.Server) MasterServer.UnregisterHost();
			if (was != NetworkPeerType.Connecting) Engine.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
			Close();
		}
		static void Close()
		{
			listener?.Stop(); listener = null;
			foreach (var p in peers.Append(server).Distinct()) if (p != null) Hang(p);
			peers.Clear(); buffer.Clear(); server = null;
			peerType = NetworkPeerType.Disconnected; myIndex = 0;
		}
		// Sends what is queued, then a FIN; the socket closes once the other side has closed too (or after a while).
		static void Hang(Peer p)
		{
			p.dead = true;
			try { p.tcp.Client.Shutdown(SocketShutdown.Send); } catch { }
			Task.Delay(3000).ContinueWith(t => p.tcp.Close());
		}
		static void Fail(NetworkConnectionError e) { Close(); Engine.Broadcast("OnFailedToConnect", e); }
		static void Drop(Peer p, NetworkDisconnection how)
		{
			if (isClient) { Close(); Engine.Broadcast("OnDisconnectedFromServer", how); return; }
			if (!isServer) { Fail(NetworkConnectionError.ConnectionFailed); return; }
			Hang(p);
			if (!peers.Remove(p)) return;
			Engine.Broadcast("OnPlayerDisconnected", new NetworkPlayer(p.index));
			MasterServer.Refresh();
		}

		static void Listen(Peer p)
		{
			new Thread(() =>
			{
				try
				{
					var s = p.tcp.GetStream();
					for (;;)
					{
						var head = new byte[4];
						s.ReadExactly(head);
						var d = new byte[4 + BinaryPrimitives.ReadInt32LittleEndian(head)];
						head.CopyTo(d, 0);
						s.ReadExactly(d, 4, d.Length - 4);
						inbox.Enqueue(() => Handle(p, d));
					}
				}
				catch { }
				p.tcp.Close();
				inbox.Enqueue(() => { if (!p.dead) Drop(p, NetworkDisconnection.LostConnection); });
			}) { IsBackground = true }.Start();
		}
		static void Send(Peer p, byte[] d)
		{
			if (p.dead) return;
			try { p.tcp.GetStream().Write(d); } catch { }
		}
		static byte[] Write(Msg kind, Action<BinaryWriter> body)
		{
			var ms = new MemoryStream();
			var w = new BinaryWriter(ms);
			w.Write(0); w.Write((byte)kind); body(w); w.Flush();
			var d = ms.ToArray();
			BinaryPrimitives.WriteInt32LittleEndian(d, d.Length - 4);
			return d;
		}
		static byte[] Write(Msg kind, int view, int mode, int target, int group, Action<BinaryWriter> body)
		{
			return Write(kind, w => { w.Write(myIndex); w.Write((DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds); w.Write(view); w.Write(mode); w.Write(target); w.Write(group); body(w); });
		}
		static BinaryReader Body(byte[] d) { return new BinaryReader(new MemoryStream(d, 5, d.Length - 5)); }

		static void Pump()
		{
			sceneBuild = false;
			while (inbox.TryDequeue(out var a)) a();
			float now = Time.realtimeSinceStartup;
			if (peers.Count == 0) return;
			if (now >= nextPing)
			{
				nextPing = now + 1;
				foreach (var p in peers) Send(p, Write(Msg.Ping, w => w.Write(Stopwatch.GetTimestamp())));
			}
			if (now < nextSend || sendRate <= 0) return;
			nextSend = now + 1 / sendRate;
			// Every observed view is sent whole at every tick, whatever its synchronization mode.
			// Unity's ReliableDeltaCompressed sends only what changed, and nothing when nothing
			// did.
			foreach (var v in views.Values.ToArray())
				if (v.isMine && v.observed is MonoBehaviour m && v.stateSynchronization != NetworkStateSynchronization.Off && v.enabled && v.gameObject.activeInHierarchy)
					Post(Write(Msg.State, v.vid.n, 1, -1, v.group, w => Serialize(m, new BitStream(w, null), new NetworkMessageInfo(myIndex, 0, v))));
		}
		static void Post(byte[] d) { if (isServer) Route(null, d); else if (isClient) Send(server, d); }

		static void Handle(Peer p, byte[] d)
		{
			var kind = (Msg)d[4];
			var r = Body(d);
			if (p.dead || isServer && p.index == 0 && kind != Msg.Hello) return;
			switch (kind)
			{
				case Msg.Hello: Welcome(p, r.ReadString(), r.ReadString()); break;
				case Msg.Accept:
					myIndex = r.ReadInt32(); p.guid = r.ReadString(); peers.Add(p);
					peerType = NetworkPeerType.Client;
					Engine.Broadcast("OnConnectedToServer", null);
					break;
				case Msg.Reject: Fail((NetworkConnectionError)r.ReadInt32()); break;
				case Msg.Bye: Drop(p, NetworkDisconnection.Disconnected); break;
				case Msg.Ping: d[4] = (byte)Msg.Pong; Send(p, d); break;
				case Msg.Pong: p.ping = (int)Stopwatch.GetElapsedTime(r.ReadInt64()).TotalMilliseconds; break;
				default:
					if (!isServer) { Run(d); break; }
					BinaryPrimitives.WriteInt32LittleEndian(d.AsSpan(5), p.index);
					Route(p, d);
					break;
			}
		}
		static void Welcome(Peer p, string password, string guid)
		{
			// As Unity's: a full server refuses before the password is looked at.
			var error = !isServer ? NetworkConnectionError.ConnectionFailed
				: peers.Count >= maxConnections ? NetworkConnectionError.TooManyConnectedPlayers
				: !string.IsNullOrEmpty(incomingPassword) && password != incomingPassword ? NetworkConnectionError.InvalidPassword : NetworkConnectionError.NoError;
			if (error != NetworkConnectionError.NoError) { Send(p, Write(Msg.Reject, w => w.Write((int)error))); Hang(p); return; }
			p.index = ++nextIndex; p.guid = guid;
			peers.Add(p);
			Send(p, Write(Msg.Accept, w => { w.Write(p.index); w.Write(myGuid); }));
			foreach (var b in buffer) Send(p, b.msg);
			Engine.Broadcast("OnPlayerConnected", new NetworkPlayer(p.index));
			MasterServer.Refresh();
		}
		// The server's part: relay to the clients the message is for, keep buffered ones for later comers, run it here if it is for the server.
		static void Route(Peer from, byte[] d)
		{
			var r = Body(d);
			int sender = r.ReadInt32(); r.ReadDouble();
			int view = r.ReadInt32(), mode = r.ReadInt32(), target = r.ReadInt32(), group = r.ReadInt32();
			if ((Msg)d[4] == Msg.Destroy) buffer.RemoveAll(b => b.view == view);
			if ((mode & 4) != 0) buffer.Add(new Buffered { sender = sender, view = view, group = group, msg = d });
			foreach (var p in peers.ToArray()) if (p != from && (target < 0 ? (mode & 3) != 0 : p.index == target)) Send(p, d);
			if (target < 0 ? from != null || (mode & 3) != 1 : target == 0) Run(d);
		}
		static GameObject Run(byte[] d)
		{
			var r = Body(d);
			int sender = r.ReadInt32(); double time = r.ReadDouble(); int view = r.ReadInt32(); r.ReadInt32(); r.ReadInt32(); int group = r.ReadInt32();
			views.TryGetValue(view, out var v);
			var info = new NetworkMessageInfo(sender, time, v);
			switch ((Msg)d[4])
			{
				case Msg.Instantiate: return Spawn(r, sender, time, group);
				case Msg.Destroy: if (v) Object.Destroy(v.gameObject); break;
				case Msg.State: if (v && !v.isMine && v.observed is MonoBehaviour m) Serialize(m, new BitStream(null, r), info); break;
				case Msg.Rpc:
					var name = r.ReadString();
					var args = new object[r.ReadInt32()];
					for (int i = 0; i < args.Length; i++) args[i] = Get(r);
					if (v) Invoke(v, name, args, info);
					else Debug.LogError("Could't invoke RPC function '" + name + "' because the networkView '" + new NetworkViewID(view) + "' doesn't exist");
					break;
			}
			return null;
		}

		internal static void SendRPC(NetworkView v, string name, int mode, int target, object[] args)
		{
			var d = Write(Msg.Rpc, v.vid.n, mode, target, v.group, w =>
			{
				w.Write(name); w.Write(args.Length);
				foreach (var a in args) Put(w, a);
			});
			if (isServer) Route(null, d);
			if (!isClient) return;
			if (target == myIndex || target < 0 && (mode & 3) == 2) Run(d);
			if (target != myIndex) Send(server, d);
		}
		static void Invoke(NetworkView v, string name, object[] args, NetworkMessageInfo info)
		{
			bool found = false;
			foreach (var c in v.gameObject.GetComponents(typeof(MonoBehaviour)))
				foreach (var mi in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
				{
					var ps = mi.GetParameters();
					bool withInfo = ps.Length == args.Length + 1 && ps[args.Length].ParameterType == typeof(NetworkMessageInfo);
					if (mi.Name != name || ps.Length != args.Length && !withInfo || !Attribute.IsDefined(mi, typeof(RPC))) continue;
					var a = new object[ps.Length];
					for (int i = 0; i < args.Length; i++)
						a[i] = args[i] == null || ps[i].ParameterType.IsInstanceOfType(args[i]) ? args[i] : Convert.ChangeType(args[i], ps[i].ParameterType);
					if (withInfo) a[args.Length] = info;
					found = true;
					try { if (mi.Invoke(c, a) is IEnumerator e) Engine.Start((MonoBehaviour)c, e, null); }
					catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
					break;
				}
			if (!found) Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to'" + v.name + "'");
		}
		static void Serialize(MonoBehaviour m, BitStream s, NetworkMessageInfo info)
		{
			try { m.GetType().GetMethod("OnSerializeNetworkView", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(m, new object[] { s, info }); }
			catch (Exception e) { Debug.LogException(e.InnerException ?? e); }
		}
		static void Put(BinaryWriter w, object a)
		{
			switch (a)
			{
				case null: w.Write((byte)0); break;
				case int i: w.Write((byte)1); w.Write(i); break;
				case float f: w.Write((byte)2); w.Write(f); break;
				case string s: w.Write((byte)3); w.Write(s); break;
				case bool b: w.Write((byte)4); w.Write(b); break;
				case Vector3 v: w.Write((byte)5); w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
				case Quaternion q: w.Write((byte)6); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); break;
				case NetworkViewID id: w.Write((byte)7); w.Write(id.n); break;
				case NetworkPlayer p: w.Write((byte)8); w.Write(p.index); break;
				case byte[] b: w.Write((byte)9); w.Write(b.Length); w.Write(b); break;
				default: throw new ArgumentException("RPC argument of type " + a.GetType() + " cannot be sent");
			}
		}
		static object Get(BinaryReader r)
		{
			switch (r.ReadByte())
			{
				case 1: return r.ReadInt32();
				case 2: return r.ReadSingle();
				case 3: return r.ReadString();
				case 4: return r.ReadBoolean();
				case 5: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
				case 6: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
				case 7: return new NetworkViewID(r.ReadInt32());
				case 8: return new NetworkPlayer(r.ReadInt32());
				case 9: return r.ReadBytes(r.ReadInt32());
				default: return null;
			}
		}

		// The prefab travels as its path in Resources (else its name); the copy's views get the ids that its owner allocated.
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			if (!isServer && !isClient) { Debug.LogError("Failed Network.Instantiate because we are not connected."); return null; }
			var go = (GameObject)prefab;
			var ids = go.GetComponentsInChildren(typeof(NetworkView), true).Select(c => myIndex * 1000000 + ++nextViewId).ToArray();
			var path = Resources.assets.FirstOrDefault(a => a.Value == go).Key ?? go.name;
			var d = Write(Msg.Instantiate, ids.FirstOrDefault(), (int)RPCMode.OthersBuffered, -1, group, w =>
			{
				w.Write(path); Put(w, position); Put(w, rotation); w.Write(ids.Length);
				foreach (var id in ids) w.Write(id);
			});
			Post(d);
			return Run(d);
		}
		static GameObject Spawn(BinaryReader r, int sender, double time, int group)
		{
			var path = r.ReadString();
			var prefab = (Resources.assets.TryGetValue(path, out var o) ? o : Resources.assets.Values.FirstOrDefault(a => a is GameObject && a.name == path)) as GameObject;
			if (!prefab) { Debug.LogError("Network.Instantiate: no prefab " + path); return null; }
			var pos = (Vector3)Get(r); var rot = (Quaternion)Get(r);
			var pv = prefab.GetComponentsInChildren(typeof(NetworkView), true).Cast<NetworkView>().ToArray();
			var ids = new int[r.ReadInt32()];
			for (int i = 0; i < ids.Length; i++) ids[i] = r.ReadInt32();
			for (int i = 0; i < pv.Length; i++) { pv[i].vid = new NetworkViewID(i < ids.Length ? ids[i] : 0); pv[i].group = group; }
			var clone = (GameObject)Object.Instantiate(prefab, pos, rot);
			foreach (var v in pv) { v.vid = default(NetworkViewID); v.group = 0; }
			clone.SendMessage("OnNetworkInstantiate", new NetworkMessageInfo(sender, time, clone.networkView), SendMessageOptions.DontRequireReceiver);
			return clone;
		}
		public static void Destroy(GameObject go) { if (go.networkView) Destroy(go.networkView.viewID); else Object.Destroy(go); }
		public static void Destroy(NetworkViewID id)
		{
			if (views.TryGetValue(id.n, out var v)) Object.Destroy(v.gameObject);
			Post(Write(Msg.Destroy, id.n, (int)RPCMode.Others, -1, 0, w => { }));
		}
		public static void DestroyPlayerObjects(NetworkPlayer p)
		{
			foreach (var v in views.Values.Where(v => v.vid.n > 0 && v.owner == p).ToArray()) Destroy(v.vid);
		}
		public static void RemoveRPCs(NetworkPlayer p) { buffer.RemoveAll(b => b.sender == p.index); }
		public static void RemoveRPCs(NetworkPlayer p, int group) { buffer.RemoveAll(b => b.sender == p.index && b.group == group); }
		public static void RemoveRPCs(NetworkViewID id) { buffer.RemoveAll(b => b.view == id.n); }
	}

	/// The host list lives in a folder that every copy on this machine shares (MASTERSERVER_DIR, else a temp folder):
	/// one file per server process, its process id on the first line and its HostData as JSON on the second.
	public static class MasterServer
	{
		/// <summary>
		/// In Unity, ipAddress and port point at the master server, and updateRate sets how often
		/// host data is resent. Here none of them is read, and Refresh rewrites the listing only on
		/// registration and when a player joins or leaves.
		/// </summary>
		public static string ipAddress { get; set; }
		public static int port { get; set; }
		public static int updateRate { get; set; }
		public static bool dedicatedServer { get; set; }
		static string[] registered;
		static HostData[] list = new HostData[0];
		static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };
		static string Dir
		{
			get
			{
				var d = Environment.GetEnvironmentVariable("MASTERSERVER_DIR");
				d = string.IsNullOrEmpty(d) ? Path.Combine(Path.GetTempPath(), "masterserver-standin") : d;
				Directory.CreateDirectory(d);
				return d;
			}
		}
		static string Mine { get { return Path.Combine(Dir, Environment.ProcessId + ".host"); } }

		public static void RegisterHost(string gameType, string gameName, string comment = "")
		{
			if (!Network.isServer) return;
			registered = new[] { gameType, gameName, comment };
			Refresh();
			Network.inbox.Enqueue(() => Engine.Broadcast("OnMasterServerEvent", MasterServerEvent.RegistrationSucceeded));
		}
		internal static void Refresh()
		{
			if (registered == null) return;
			int self = dedicatedServer ? 0 : 1;
			var h = new HostData
			{
				gameType = registered[0], gameName = registered[1], comment = registered[2], ip = new[] { "127.0.0.1" }, port = Network.listenPort,
				guid = Network.myGuid, useNat = Network.nat, passwordProtected = !string.IsNullOrEmpty(Network.incomingPassword),
				connectedPlayers = Network.connections.Length + self, playerLimit = Network.maxConnections + self
			};
			File.WriteAllText(Mine + ".tmp", Environment.ProcessId + "\n" + JsonSerializer.Serialize(h, json));
			File.Move(Mine + ".tmp", Mine, true);
		}
		public static void UnregisterHost() { registered = null; File.Delete(Mine); }
		public static void RequestHostList(string gameType)
		{
			list = Listings().Where(h => h.gameType == gameType).ToArray();
			Network.inbox.Enqueue(() => Engine.Broadcast("OnMasterServerEvent", MasterServerEvent.HostListReceived));
		}
		public static HostData[] PollHostList() { return (HostData[])list.Clone(); }
		public static void ClearHostList() { list = new HostData[0]; }
		// Listings of processes that have ended are skipped (and removed).
		internal static List<HostData> Listings()
		{
			var found = new List<HostData>();
			foreach (var f in Directory.GetFiles(Dir, "*.host").OrderBy(f => f))
				try
				{
					var t = File.ReadAllText(f).Split('\n', 2);
					if (Alive(int.Parse(t[0]))) found.Add(JsonSerializer.Deserialize<HostData>(t[1], json)); else File.Delete(f);
				}
				catch { }
			return found;
		}
		static bool Alive(int pid)
		{
			try { using (var p = Process.GetProcessById(pid)) return !p.HasExited; } catch (ArgumentException) { return false; }
		}
	}
}
