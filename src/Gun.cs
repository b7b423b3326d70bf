 using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using UnityEngine.UI;

/// <summary>
/// Projectile weapon for the local player: fire rate, magazine, reload and aim toward the mouse.
/// </summary>
public class Gun : MonoBehaviour
{ //Угол поворота = atan2(дельта y, дельта x) * Mathf.Rad2Deg

 
    [SerializeField] private Camera _camera;
    private PhotonView photonView; // PhotonView для текущего объекта
    public GameObject bullet; //Ссылка на префаб пули из Assets

    public Transform shotPoint; // Центр дула

    public ParticleSystem shoot; // Ссылка на особый эффект при создании пули и отдаче
    public int magazine; // Кол-во оставшихся патронов
    public int magazineSize; // размер магазина
    public float reloadTime; // Время перезарядки
    /// <summary>
    /// Static, so it is shared by every Gun instance, remote players' included, and read by
    /// PlayerControl to slow movement.
    /// </summary>
    public static bool isReloading; // Перезарядка
    public float timeBtwShot; // Время с последнего выстрела
    public float startTimeBtwShot; // Сколько нужно ждать
    public float rotationSpeed = 20f; // Скорость поворота оружия

    public Text magazineText; // Ссылка на текст магазина

    private void Start()
    { // Выполняется один раз при старте программы
        photonView = GetComponent<PhotonView>();
        magazineText = GameObject.Find("MagazineText").GetComponent<Text>();
        magazineText.text = magazine.ToString() + "/" + magazineSize.ToString();
    }

    public void SpawnObject() // Создание пули
    {
            PhotonNetwork.Instantiate(bullet.name, shotPoint.position, shotPoint.rotation);// создаем пулю в сети через Photon
    }

    private void Update()// Метод выполняется каждый кадр
    {
        // The timer keeps falling while idle, so the first shot after a pause fires at once.
        timeBtwShot -= Time.deltaTime; // Обратный отсчет
        // Прекращение стрельбы и перезарядка
        if (Input.GetKeyDown(KeyCode.R))
        {
            // Reload ignores whether the magazine is already full.
            StartCoroutine(Reload());
        }

        if (Input.GetMouseButton(0) || Input.GetKey(KeyCode.P)) // Опрашиваем не нажата ли клавиша LMB
        {

            // Three conditions gate a shot: cooldown done, a round left, and no reload running.
            if (timeBtwShot <= 0 && magazine != 0 && !isReloading) // Если магазин не пуст и нет перезарядки
            {
                magazine--; // Отнимаем патрон
                SpawnObject(); // Создаем пулю
                timeBtwShot = startTimeBtwShot; // Перезапускает перезарядку выборочно
                shoot.Play(); // Добавляем особый эффект
                magazineText.text = magazine.ToString() + "/" + magazineSize.ToString(); // Выводим количество патронов на экран
            }
            // An empty magazine reloads by itself only while the trigger is held.
            if (timeBtwShot <= 0 && magazine == 0 && !isReloading) // Если нет патрон и нет перезарядки
            {

                StartCoroutine(Reload()); // Перезарядка
            }
        }
        // Mouse position in world units relative to the gun; atan2 turns it into an angle, e.g.
        // (0,1) gives 90 degrees.
        Vector3 difference = _camera.ScreenToWorldPoint(Input.mousePosition) - transform.position;
        difference.Normalize();
        float angle = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, 0, angle);
    }
   
    IEnumerator Reload() // Корутина по перезарядке магазина
    {
        // Guard against stacking reloads from R and the auto-reload in the same window.
        if (isReloading)
        {
            yield break; 
        }
        
        isReloading = true; // В магазине нет патрон
        yield return new WaitForSeconds(reloadTime); // каждые ... секунд
        magazine = magazineSize; // Патроны равны размеру магазина
        magazineText.text = magazine.ToString() + "/" + magazineSize.ToString(); // Выводим количество патронов на экран
        isReloading = false; // Магазин не пустой
    }

    /// <summary>
    /// A reload cut short by death or leaving the room ends with the object, so the shared flag is
    /// cleared here for the next game.
    /// </summary>
    private void OnDestroy()
    {
        isReloading = false;
    }
}
