// placeholder until Network.cs and Physics.cs land
namespace UnityEngine {
public struct NetworkViewID {} public struct NetworkMessageInfo {} public struct NetworkPlayer {} public enum NetworkConnectionError {} public enum NetworkDisconnection {} public enum MasterServerEvent {} public enum ConnectionTesterStatus {} public enum NetworkPeerType {} public enum RPCMode {}
public class HostData {} public class BitStream {} public class NetworkView : Behaviour {} public static class Network {} public static class MasterServer {}
public struct RaycastHit {} public class Collider : Component {} public class BoxCollider : Collider {} public class MeshCollider : Collider {} public class Rigidbody : Component {} public class Collision {} public static class Physics {} public enum ForceMode {}
}
