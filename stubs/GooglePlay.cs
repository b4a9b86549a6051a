// Stand-in for the Google Play plugin: its singleton base, analytics (logged), the signed-in player,
// the real-time room of the duel (a stand-in for the game server: the host plays the opponent), and
// the billing types the scripts name (the store is never reached through them).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = (T)FindObjectOfType(typeof(T)) ?? new GameObject(typeof(T).Name).AddComponent<T>();
                    DontDestroyOnLoad(instance.gameObject);
                }
                return instance;
            }
        }
    }
}

public class AndroidGoogleAnalytics : SA.Common.Pattern.Singleton<AndroidGoogleAnalytics>
{
    public void SendView(string appScreen) => Debug.Log("[analytics] view " + appScreen);
    public void SendEvent(string category, string action, string label, long value) =>
        Debug.Log("[analytics] event " + category + " / " + action + " / " + label + " / " + value);
}

public class GooglePlayer
{
    public string name = Environment.UserName;
    public bool hasIconImage;
    public string iconImageUrl = "";
}

public class GooglePlayManager : SA.Common.Pattern.Singleton<GooglePlayManager>
{
    /// <summary>The local player, signed in.</summary>
    public GooglePlayer player = new GooglePlayer();
}

public enum GP_RTM_RoomStatus { ROOM_STATUS_AUTO_MATCHING, ROOM_STATUS_ACTIVE, ROOM_STATUS_DELETED }
public enum GP_RTM_PackageType { RELIABLE }
public enum GP_GamesStatusCodes { STATUS_OK }

public class GP_RTM_Room
{
    public GP_RTM_RoomStatus status = GP_RTM_RoomStatus.ROOM_STATUS_DELETED;
}

public class GP_RTM_Result
{
}

public class GP_RTM_Network_Package
{
    public byte[] buffer;
    public GP_RTM_Network_Package(byte[] buffer) { this.buffer = buffer; }
}

/// <summary>The duel's room. The game finds a match, sends to all and leaves; the host plays the
/// opponent: joins, sends texts and leaves.</summary>
public class GooglePlayRTM : SA.Common.Pattern.Singleton<GooglePlayRTM>
{
    public static Action<GP_RTM_Result> ActionLeftRoom = delegate { };
    public static Action<GP_GamesStatusCodes> ActionRoomCreated = delegate { };
    public static Action<GP_RTM_Network_Package> ActionDataRecieved = delegate { };
    public static Action<GP_RTM_Room> ActionRoomUpdated = delegate { };
    public static Action<string[]> ActionPeerLeft = delegate { };
    public static Action<string[]> ActionPeersDisconnected = delegate { };

    public GP_RTM_Room currentRoom = new GP_RTM_Room();
    /// <summary>Every text the game sent to the room, for the host.</summary>
    public readonly List<string> sent = new List<string>();

    public void FindMatch(int minPlayers, int maxPlayers)
    {
        Debug.Log("[room] looking for " + minPlayers + "-" + maxPlayers + " opponent(s)");
        currentRoom.status = GP_RTM_RoomStatus.ROOM_STATUS_AUTO_MATCHING;
        ActionRoomUpdated(currentRoom);
    }

    public void SendDataToAll(byte[] data, GP_RTM_PackageType sendType)
    {
        string text = Encoding.UTF8.GetString(data);
        sent.Add(text);
        Debug.Log("[room] sent " + text);
    }

    public void LeaveRoom()
    {
        Debug.Log("[room] left");
        currentRoom.status = GP_RTM_RoomStatus.ROOM_STATUS_DELETED;
        ActionLeftRoom(new GP_RTM_Result());
    }

    /// <summary>For the host: the opponent joins and the room turns active.</summary>
    public void PeerJoin()
    {
        currentRoom.status = GP_RTM_RoomStatus.ROOM_STATUS_ACTIVE;
        ActionRoomUpdated(currentRoom);
    }

    /// <summary>For the host: the opponent sends a text.</summary>
    public void PeerSend(string text) => ActionDataRecieved(new GP_RTM_Network_Package(Encoding.UTF8.GetBytes(text)));

    /// <summary>For the host: the opponent leaves.</summary>
    public void PeerLeave() => ActionPeerLeft(new[] { "opponent" });
}

public class GooglePurchaseTemplate
{
    public string OrderId = "", SKU = "";
}

public class BillingResult
{
    public int response;
    public GooglePurchaseTemplate Purchase = new GooglePurchaseTemplate();
    public bool IsSuccess => response == 0;
}

public class GooglePlayResult
{
    public bool IsSucceeded;
}

public class GP_Snapshot
{
    public string stringData = "";
}

public class GP_SpanshotLoadResult : GooglePlayResult
{
    public GP_Snapshot Snapshot = new GP_Snapshot();
}

/// <summary>Google Play billing, which this build does not reach (payment goes through the Java side):
/// every request is refused.</summary>
public static class AndroidInAppPurchaseManager
{
    public class BillingClient
    {
        const int unavailable = 3;
        public void Connect() => ActionBillingSetupFinished(new BillingResult { response = unavailable });
        public void RetrieveProducDetails() => ActionRetrieveProducsFinished(new BillingResult { response = unavailable });
        public void Consume(string sku) => ActionProductConsumed(new BillingResult { response = unavailable });
    }

    public static readonly BillingClient Client = new BillingClient();
    public static Action<BillingResult> ActionBillingSetupFinished = delegate { };
    public static Action<BillingResult> ActionProductPurchased = delegate { };
    public static Action<BillingResult> ActionProductConsumed = delegate { };
    public static Action<BillingResult> ActionRetrieveProducsFinished = delegate { };
}

namespace UnionAssets.FLE
{
    /// <summary>The plugin's event namespace, imported by NativeManager; none of its types are used.</summary>
    public static class Namespace { }
}
