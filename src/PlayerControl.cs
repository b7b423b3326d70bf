/*
 * Controls the local player: movement, regeneration, armor, gun choice, taking damage and scoring.
 * Start sets up the HUD, timers, armor and gun only when the PhotonView is owned by this client.
 * The trigger handlers use the same ownership check. Update reads the static Gun.isReloading, so
 * any reload anywhere slows the player. FixedUpdate ends the match for this client once health
 * reaches zero or less.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using UnityEngine.UI;
using SceneManagement = UnityEngine.SceneManagement; // Создание псевдонима
using Photon.Realtime;
using Photon.Pun.UtilityScripts;

public class PlayerControl : MonoBehaviour
{
    public GameObject player; // Ссылка на префаб игрока сети
    private PhotonView photonView; // Данные о нашем объекте из базы объектов
    public float playerSpeed = 9f; // Скорость передвижения игрока
    public float health = 100f; // Здоровье игрока
    public float maxHealth = 100f; // Максимальное здоровье по умолчанию
    public float regenSpeed = 1f; // Скорость регенерации
    public float score; // Кол-во очков
    [SerializeField] private Text playerName; // Ссылка на текст игрока сети

    public GameObject ArmorObject; // Объект внутри префаба игрока, который включается при использовании брони
    public bool armorEnable;
    public float armorStandart = 50f; // Броня по умолчанию
    public float armorReloadTime = 5f; // Время обновления брони 
    public float armor; // Показатель
    public Text textHealth; // Текст здоровья
    public Text textArmor; // Текст брони
    public Text textScore; // Счет

    public string nameGun;
    public Dictionary<string, GameObject> gunDictionary = new Dictionary<string, GameObject>();
    public GameObject Deagle;
    public GameObject Glock;
    public GameObject Vector;
    public GameObject MP5;
    public GameObject AK;
    public GameObject M249;
    public GameObject Barret;
    public GameObject Crossbow;
    public GameObject Grenade;
    public GameObject Panzer;
    public GameObject ParticleDistructor;


    private void Start()
    { // Выполняется один раз при старте программы
        photonView = GetComponent<PhotonView>();
      
        // On remote copies Start stops here, so textHealth, textArmor and textScore stay
        // unassigned and no timers start.
        if (!photonView.IsMine) // Если данный сетевой объект игрока Photon не принадлежит нам то
        {
            return; // не даем использовать скрипт игрока 
        }

        textHealth = GameObject.Find("TextHealth").GetComponent<Text>();
        textArmor = GameObject.Find("TextArmor").GetComponent<Text>();
        textScore = GameObject.Find("TextScore").GetComponent<Text>();

        // Health runs every 0.5 s. With regenSpeed 1 that gives 2 HP per second, up to the cap.
        InvokeRepeating("Health", 0.5f, 0.5f); // После запуска игры будет каждые полсекунды обновлятся Health()

        StartCoroutine(NoCollision()); // После запуска игры будет отключен коллайдер 3 сек. чтобы пуля не отнимала здоровье в начале. Для этого 

        // The armor choice comes from the static menu toggle. With armor on: armor starts at 50,
        // Armor() refills it now and then every armorReloadTime seconds, and speed drops from 9 to
        // 6.
        armorEnable = ArmorToggleControl.armorEnable;
        if (armorEnable)
        {
            armor = 50;
            ArmorObject.SetActive(true);
            textArmor.text = "ARMOR: " + armor.ToString();
            InvokeRepeating("Armor", 0f, armorReloadTime);
            playerSpeed -= 3;
        }

        else
        {
            armor = 0;
            textArmor.text = "ARMOR: " + armor.ToString();
        }

        Application.targetFrameRate = 60;

        PhotonNetwork.SendRate = 60;
        PhotonNetwork.SerializationRate = 60;
       


        playerName.text = PhotonNetwork.NickName; 
        // If the key was never saved, GetString returns an empty string. That is not a dictionary
        // key, so the else branch below picks the AK.
        nameGun = PlayerPrefs.GetString("nameGun");
        Debug.Log(nameGun);
        // Dictionary.Add throws on a repeated key. Each name here must be unique; "Default" points
        // at the same AK object as "AK".
        gunDictionary.Add("Deagle", Deagle);
        gunDictionary.Add("Glock", Glock);
        gunDictionary.Add("Vector", Vector);
        gunDictionary.Add("MP5", MP5);
        gunDictionary.Add("AK", AK);
        gunDictionary.Add("M249", M249);
        gunDictionary.Add("Barret", Barret);
        gunDictionary.Add("Crossbow", Crossbow);
        gunDictionary.Add("Grenade", Grenade);
        gunDictionary.Add("Panzer", Panzer);
        gunDictionary.Add("Distructor", ParticleDistructor);
        gunDictionary.Add("Default", AK);

        if (gunDictionary.ContainsKey(nameGun))
        {
            gunDictionary[nameGun].SetActive(true);
        }
        else
        {
            gunDictionary["Default"].SetActive(true);
        }

    }  

    IEnumerator NoCollision()
    {
        // The collider is taken from the player reference, but the sprite is taken from this
        // object. For 3 s hits can't register and the sprite is half-transparent, then both are
        // restored.
        CircleCollider2D coll = player.GetComponent<CircleCollider2D>();
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        coll.enabled = false;
        sr.color = new Color(1f, 0.6078432f, 0.6078432f, 0.5f);
        yield return new WaitForSeconds(3);
        coll.enabled = true;
        sr.color = new Color(1f, 0.6078432f, 0.6078432f, 1f);     
    }

    /// <summary>
    /// Below maxHealth, health gains regenSpeed per call. If it ends up above maxHealth, it is set
    /// to 100. For example, 99.5 + 1 = 100.5 becomes 100.
    /// </summary>
    public void Health()
    {
        if(health < maxHealth)
        {
            health += regenSpeed;
            textHealth.text = "HP: " + health.ToString();
        }
        if (health > maxHealth)
        {
            health = 100;
            textHealth.text = "HP: " + health.ToString();
        }
    }

    /// <summary>
    /// This is a full refill to armorStandart, not an increase: armor 14 becomes 50 again.
    /// </summary>
    public void Armor()
    {
        armor = armorStandart;
        textArmor.text = "ARMOR: " + armor.ToString();
    }

    private void Update()// Метод выполняется каждый кадр
    {
        float moveX = Input.GetAxis("Horizontal"); 
        float moveY = Input.GetAxis("Vertical");

        // Gun.isReloading is static, so this sees whichever Gun is reloading. While it is true,
        // speed is halved: 9 becomes 4.5 units per second.
        bool reload = Gun.isReloading; // Реализация замедления при перезарядке
        Vector3 movement = new Vector3(moveX, moveY, 0);
        if (reload)
        {
            transform.Translate(movement * playerSpeed/2 * Time.deltaTime);
        }
        else
        {
            transform.Translate(movement * playerSpeed * Time.deltaTime);
        }


    }

    void FixedUpdate()// Метод выполняется через равномерный интервал времени

    {
        // Speed is reset to 9 before the networked object is destroyed, the room is left and the
        // Menu scene loads.
        if (health <= 0)
        {
            playerSpeed = 9;
            PhotonNetwork.Destroy(gameObject);
            PhotonNetwork.LeaveRoom();
            SceneManagement.SceneManager.LoadScene("Menu");

        }
    }
   
    public void OnTriggerEnter2D(Collider2D collision)
        {
        if (!photonView.IsMine)// Если данный сетевой объект игрока Photon не принадлежит нам то
        {
            return; // не даем использовать скрипт игрока 
        }

        // For each tag, the armor absorbs the whole hit if it has at least that much. Otherwise
        // the whole hit goes to health and armor stays the same. Example: armor 15 and an AKBullet
        // (10) leaves armor 5. A second AKBullet, with 5 < 10, takes health from 100 to 90.
        if (collision.CompareTag("Bullet"))
            {
            if (armor >= 20)
            {
                armor -= 20;
                textArmor.text = "Armor: " + armor.ToString();
            }
            else
            {
                health -= 20;
                textHealth.text = "HP: " + health.ToString();
            }
        }
        if (collision.CompareTag("DeagleBullet"))
        {
            if (armor >= 34)
            {
                armor -= 34;
                textArmor.text = "Armor: " + armor.ToString();
            }
            else
            {
                health -= 34;
                textHealth.text = "HP: " + health.ToString();
            }
        }
        if (collision.CompareTag("VectorBullet"))
        {
            if (armor >= 5)
            {
                armor -= 5;
                textArmor.text = "Armor: " + armor.ToString();
            }
            else
            {
                health -= 5;
                textHealth.text = "HP: " + health.ToString();
            }
        }

        if (collision.CompareTag("AKBullet"))
        {
            if (armor >= 10)
            {
                armor -= 10;
                textArmor.text = "Armor: " + armor.ToString();
            }
            else
            {
                health -= 10;
                textHealth.text = "HP: " + health.ToString();
            }
        }

        if (collision.CompareTag("M249Bullet"))
        {
            if (armor >= 7)
            {
                armor -= 7;
                textArmor.text = "Armor: " + armor.ToString();
            }
            else
            {
                health -= 7;
                textHealth.text = "HP: " + health.ToString();
            }
        }
        

        // If armor is above 25, the armor is emptied and health loses 50: armor 50 and health 100
        // become 0 and 50. Otherwise health loses 100.
        if (collision.CompareTag("BarretBullet"))
            {
            if (armor > 25)
            {
                armor -= armor;
                textArmor.text = "Armor: " + armor.ToString();
                health -= 50;
                textHealth.text = "HP: " + health.ToString();
            }
            else
            { 
                health -= 100;
            textHealth.text = "HP: " + health.ToString();
            }
            }

            // A grenade takes 100 health whatever the armor is.
            if (collision.CompareTag("GrenadeBullet"))
            {
                health -= 100;
                textHealth.text = "HP: " + health.ToString();
            }
        }
        private void OnTriggerStay2D(Collider2D collision)
        {
        if (!photonView.IsMine)// Если данный сетевой объект игрока Photon не принадлежит нам то
        {
            return; // не даем использовать скрипт игрока 
        }
        // OnTriggerStay2D runs on every physics step while the overlap lasts. So score rises by 1
        // per step, both here and in the Photon player score that Leaderboard sorts by.
        if (collision.CompareTag("ScoreZone"))
            {
            score++;
            PhotonNetwork.LocalPlayer.AddScore(1);
            textScore.text = "SCORE: " + score.ToString();
            }

            // A DeadZone takes 1 health per physics step while the player stays inside it.
            if (collision.CompareTag("DeadZone"))
            { 
               health--;
                textHealth.text = "HP: " + health.ToString();
            }
        }
}
