using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;

/// <summary>
/// Follows the local player by copying its position every frame.
/// </summary>
public class CameraMove : MonoBehaviour
{
    [SerializeField] private Transform target; // Тот, за кем будет следовать камера 
    [SerializeField] private float ping;
    [SerializeField] private UnityEngine.UI.Text pingText;

    private void Start() //Выполняется один раз при старте программы
    { 
        // Only players spawned before this Start are found; if none is ours, target stays unset
        // and Update fails.
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");// Let assume that there is only one local player.
        foreach (GameObject go in players)
        {
            // IsMine is only true for local player.
            if (PhotonView.Get(go).IsMine)
            {
                target = go.transform;
                return;
            }
        }
    }

    private void Update() //Выполняется каждый кадр
    { 
        // This copies z as well, so the camera sits at the player's depth unless the player's z
        // differs from the view plane.
        gameObject.transform.position = target.transform.position; // Камера двигается с позиция Target
    }
}
