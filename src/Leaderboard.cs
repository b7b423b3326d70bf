    using UnityEngine;
using Photon.Pun;// для урока работы с PUN добавил библиотеку 
using System.Linq; // для урока по сортировка игроков 
using UnityEngine.UI; // для того, чтобы работал класс Text
using Photon.Realtime;
using Photon.Pun.UtilityScripts;
using ExitGames.Client.Photon.StructWrapping;

    /// <summary>
    /// Rebuilds the score table on a timer from Photon's per-player scores.
    /// </summary>
    public class Leaderboard : MonoBehaviour // для поиска игроков и сортировки по количеству набранных очков
{
        public GameObject playerHolder;

        public float refreshRate;

        public GameObject[] slots;
        public Text[] nameText;
        public Text[] scoreText;

    void Start()
    {    // InvokeRepeating() код будет все время выполнятся Refresh(),, с перерывом 
        //refreshRate время). После запуска код запуститься Refresh() и повторно 
        //через refreshRate
        InvokeRepeating("Refresh", 0f, refreshRate);
    }

    public void Refresh()
    {
        // Hiding every slot first clears rows left by players who have gone.
        foreach(GameObject slot in slots)
        {
            slot.SetActive(false); //скрываем все слоты перед обновлением
        }

       // Scores come from Photon player properties, so every client sorts the same values.
       var sorted = from player in PhotonNetwork.PlayerList 
                    orderby player.GetScore() descending 
                    select player;

        int i = 0;
        foreach (var player in sorted)
        {
            // Assumes slots, nameText and scoreText hold at least as many entries as players, up
            // to the room's 10.
            slots[i].SetActive(true);
            if(player.NickName == "") // для урока с сетью
            {
                // Changing NickName this way only renames the player locally, so other clients may
                // show a different name.
                player.NickName = "unnamed";
            }
          
            nameText[i].text = player.NickName;
            scoreText[i].text = player.GetScore().ToString(); //из скрипта player class ScoreExtention добавил методы перевода строку в целое число для работы с очками
                                                              // и их записи 
            i++;
        }
    }
}
