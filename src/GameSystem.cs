using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;
using UnityEngine.SceneManagement;



/// <summary>
/// Spawns the local player on scene start and updates the ping and FPS labels.
/// </summary>
public class GameSystem : MonoBehaviour
{    
    [SerializeField] private GameObject player;
    [SerializeField] private Transform spawn;
    [SerializeField] private float ping;
    [SerializeField] private UnityEngine.UI.Text pingText;
    [SerializeField] private UnityEngine.UI.Text FPSText;
    private float fpsUpdateInterval = 0.1f; // Интервал обновления значения FPS (в секундах)

    private void Start() //Выполняется один раз при старте программы
    { 
        // Each client spawns its own player at the same spawn point, so joiners overlap at start.
        PhotonNetwork.Instantiate(player.name, spawn.position, Quaternion.identity);

        // Updating FPS every 0.1 s keeps the label readable; it shows one frame's rate, e.g.
        // deltaTime 0.02 gives 50.
        InvokeRepeating("UpdateFPS", 0f, fpsUpdateInterval);
    }

    private void Update() //Выполняется каждый кадр
    {
        ping = PhotonNetwork.GetPing();
        pingText.text = "PING:" + ping.ToString();
    }

    private void UpdateFPS()
    {
        float currentFPS = 1f / Time.deltaTime; // Вычисляем текущее значение FPS

        FPSText.text = "FPS: " + Mathf.Round(currentFPS).ToString(); // Отображаем округленное значение FPS
    }

    public void LeaveRoom()
    {
        PhotonNetwork.LeaveRoom();
        // Loads the menu right away, without waiting for the leave-room callback.
        SceneManager.LoadScene("Menu");
    }
}
