using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using UnityEngine.UI;

/// <summary>
/// Beam weapon: a raycast drawn with a shared LineRenderer, with the same ammo and reload rules as
/// Gun.
/// </summary>
public class ParticleDistructor : MonoBehaviour
{ //Угол поворота = atan2(дельта y, дельта x) * Mathf.Rad2Deg

    [SerializeField] private Camera _camera;
    private PhotonView photonView; // PhotonView для текущего объекта
    public LineRenderer lineRenderer; 
    public LayerMask collisionMask; // Какие объекты могут пробивать ли
    public Transform shotPoint; // Центр дула
    public ParticleSystem shoot; // Ссылка на особый эффект при создании пули и отдаче
    public AudioSource fireAudio;
    public int magazine; // Кол-во оставшихся патронов
    public int magazineSize; // размер магазина
    public float reloadTime; // Время перезарядки
    /// <summary>
    /// Static and separate from Gun.isReloading, so PlayerControl's reload slowdown does not apply
    /// to this weapon.
    /// </summary>
    public static bool isReloading; // Перезарядка
    public float timeBtwShot; // Время с последнего выстрела
    public float startTimeBtwShot; // Сколько нужно ждать
    public float rotationSpeed = 20f; // Скорость поворота оружия
    public float fadeDuration = 1f; // Длительность исчезновения луча в секундах
    public Text magazineText; // Ссылка на текст магазина

    private void Start()
    { // Выполняется один раз при старте программы
        photonView = GetComponent<PhotonView>();
        // Looks up a scene object named "LineRenderer", so every instance draws with the same
        // renderer.
        lineRenderer = GameObject.Find("LineRenderer").GetComponent<LineRenderer>();
        magazineText = GameObject.Find("MagazineText").GetComponent<Text>();
        magazineText.text = magazine.ToString()  + "/" + magazineSize.ToString(); 
    }

    /// <summary>
    /// Fires after a 2 s charge; ammo and cooldown are spent at once, but the ray uses the aim at
    /// the moment of release.
    /// </summary>
    private IEnumerator Fire() 
    {
        yield return new WaitForSeconds(2);
        shoot.Play();
        Vector2 origin = shotPoint.position;
        Vector2 direction = transform.right;
        float maxDistance = 1000;
        // Only layers in collisionMask are tested, up to 1000 units away.
        RaycastHit2D hit = Physics2D.Raycast(origin, direction, maxDistance, collisionMask);
        if (hit.collider != null)
        { // Если луч попал в объект
            GameObject hitObject = hit.collider.gameObject;
            // A hit is only logged; no damage is applied here.
            Debug.Log("Попадание в объект: " + hitObject.name);

        }
        Debug.DrawRay(origin, direction * maxDistance, Color.red);

        lineRenderer.enabled = true;
        lineRenderer.startColor = Color.blue;
        lineRenderer.endColor = Color.blue;

        // Устанавливаем позицию начала и конца луча
        lineRenderer.SetPosition(0, origin);
        lineRenderer.SetPosition(1, hit.collider != null ? hit.point : origin + direction * maxDistance);
        // Each shot starts its own fade, so overlapping fades can fight over the line's colours.
        StartCoroutine(FadeLine()); 
    }

    /// <summary>
    /// Fades alpha from the start colour to zero over fadeDuration, e.g. at 0.5 s of 1 s alpha is
    /// 0.5.
    /// </summary>
    private IEnumerator FadeLine()
    {
        float elapsedTime = 0f;
        Color startColor = lineRenderer.startColor;
        Color endColor = new Color(startColor.r, startColor.g, startColor.b, 0f);

        while (elapsedTime < fadeDuration)
        {
            float t = elapsedTime / fadeDuration;
            float alpha = Mathf.Lerp(startColor.a, endColor.a, t);

            lineRenderer.startColor = new Color(startColor.r, startColor.g, startColor.b, alpha);
            lineRenderer.endColor = new Color(startColor.r, startColor.g, startColor.b, alpha);

            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // Sets full transparency at the end, since the loop can stop just short of t = 1.
        lineRenderer.startColor = endColor;
        lineRenderer.endColor = endColor;

    }


    private void Update()// Метод выполняется каждый кадр
    {

        timeBtwShot -= Time.deltaTime; // Обратный отсчет
        // Прекращение стрельбы и перезарядка
        if (Input.GetKeyDown(KeyCode.R))
        {
            StartCoroutine(Reload());
        }

        if (Input.GetMouseButton(0) || Input.GetKey(KeyCode.P)) // Опрашиваем не нажата ли клавиша LMB
        {

            if (timeBtwShot <= 0 && magazine != 0 && !isReloading) // Если магазин не пуст и нет перезарядки
            {
                magazine--; // Отнимаем патрон
                StartCoroutine(Fire());
                // The sound plays on the press, 2 s before the beam appears.
                fireAudio.Play();
                timeBtwShot = startTimeBtwShot; // Перезапускает перезарядку выборочно
                magazineText.text = magazine.ToString()  + "/" + magazineSize.ToString(); // Выводим количество патронов на экран
            }
            if (timeBtwShot <= 0 && magazine == 0 && !isReloading) // Если нет патрон и нет перезарядки
            {

                StartCoroutine(Reload()); // Перезарядка
            }
        }
        Vector3 difference = _camera.ScreenToWorldPoint(Input.mousePosition) - transform.position;
        difference.Normalize();
        float angle = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, 0, angle);
    }

    IEnumerator Reload() // Корутина по перезарядке магазина
    {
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
