using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Photon.Realtime;
/// <summary>
/// Menu connection: connects at start, keeps the nickname and joins one shared room.
/// </summary>
public class PhotonManager : MonoBehaviourPunCallbacks
{
    [SerializeField]
    private string region;

    public InputField inputName;
    void Start()
    {
        // Connecting with settings and then at once to a region issues two connect calls back to
        // back; which wins is left to Photon.
        PhotonNetwork.ConnectUsingSettings(); // Подключение к фотон сети
        PhotonNetwork.ConnectToRegion(region); // Выбор региона подключения
        inputName.text = PlayerPrefs.GetString("name");
        PhotonNetwork.NickName = inputName.text;
    }

    public override void OnConnectedToMaster() // Вывод данных при подключении
    {
        Debug.Log("Вы подключены к " + PhotonNetwork.CloudRegion);
    }
    public override void OnDisconnected(DisconnectCause cause) // Вывод в случае отключения
    {
        Debug.Log("Вы отключены от сервера");
    }

    public void CreateRoomButton()
    {
        // Until the connection is up the button does nothing, so clicking early is silently lost.
        if (!PhotonNetwork.IsConnected)
        {
            return;
        }
        RoomOptions _options = new RoomOptions(); // Создаем класс пустой комнаты
        _options.MaxPlayers = 10; // Количество игроков

        // A fixed room name means all players meet in the same room, capped at 10.
        PhotonNetwork.JoinOrCreateRoom("Room", _options, TypedLobby.Default); // Присоединение к комнате  RoomName - имя комнаты _options - параметры
    }

    public override void OnCreatedRoom() // Вывод данных при создании комнаты
    {
        Debug.Log("Создана комната с именем " + PhotonNetwork.CurrentRoom.Name);
    }

    public override void OnCreateRoomFailed(short returnCode, string message) // Вывод в случае неудачного создания комнаты
    {
        Debug.Log("Не удалось создать комнату ");
    }

    public override void OnJoinedRoom()
    {
        // Loading the level through Photon, not SceneManager, lets the room sync scenes if that is
        // enabled.
        PhotonNetwork.LoadLevel("Game");
        PhotonNetwork.NickName = PlayerPrefs.GetString("name");
        Debug.Log("Вы подключились к комнате");// Вывод данных при присоединении к комнате
    }

    public void SaveName()
    {
        // Saved so the name fills in on the next launch, and set live for the current session.
        PlayerPrefs.SetString("name", inputName.text);
        PhotonNetwork.NickName = inputName.text;
    }
}
