using UnityEngine;
using Photon.Pun;

/// <summary>
/// Disables input, weapon and camera on other players' copies so only the owner drives its avatar.
/// </summary>
public class IsMine : MonoBehaviour
{
    [SerializeField] private PlayerControl _playerControl;
    [SerializeField] private Gun _gun;
    [SerializeField] private GameObject _camera;

    [SerializeField] private PhotonView _photonView;

    void Start()
    {
        _photonView = GetComponent<PhotonView>();

        if (!_photonView.IsMine)// Если данный сетевой объект игрока принадлежит не нам то
        {
            _playerControl.enabled = false;// не даем использовать скрипт игрока 
            _gun.enabled = false;// не даем использовать оружие 
            _camera.SetActive(false); // Выключаем удаленную камеру
        }
    }
}
