using UnityEngine;
using Photon.Pun;
using Photon.Realtime;

/// <summary>
/// Networked projectile; it moves by physics velocity set once at start, and tag and nameBullet
/// together decide what it passes through.
/// </summary>
public class Bullet : MonoBehaviour
{
    // переменные
    /// <summary>
    /// имя пули
    /// </summary>
    public string nameBullet;

    /// <summary>
    /// скорость пули
    /// </summary>
    public float speed; 

    public float lifeTime;

    public float distance;

    public int damage;

    public float spreadAngle; // разброс в градусах

    /// <summary>
    /// маска слоя для определения объекта "что-то твердое"
    /// </summary>
    public LayerMask whatIsSolid; 


    //эффекты
    /// <summary>
    /// префаб взрыва
    /// </summary>
    public GameObject explosion;

    /// <summary>
    /// префаб ящика
    /// </summary>
    public GameObject boxEffect;

    private Vector2 initialDirection;

    private PhotonView photonView; // PhotonView для текущего объекта
    /// <summary>
    /// Runs on every client's copy, so spread is rolled independently per client and remote copies
    /// can fly on a different angle.
    /// </summary>
    private void Start() //Выполняется один раз при старте программы
    {
        photonView = GetComponent<PhotonView>();

        // These are global Photon rates; PlayerControl.Start sets them to 60, so the last script
        // to start wins.
        PhotonNetwork.SendRate = 30;
        PhotonNetwork.SerializationRate = 30;


        // Lifetime cleanup; if a collision destroys the bullet first, the pending Invoke is
        // dropped along with the object.
        Invoke("DestroyBullet", lifeTime); // через lifeTime будет выполняться метод DestroyBullet

        // Рассчитываем случайное смещение направления пули
        initialDirection = transform.right;
        // Spread is symmetric; spreadAngle 5 gives a random turn between -5 and +5 degrees about
        // the z axis.
        float randomAngle = Random.Range(-spreadAngle, spreadAngle);
        initialDirection = Quaternion.Euler(0f, 0f, randomAngle) * initialDirection;
        // Применяем начальное направление и скорость полета пули
        GetComponent<Rigidbody2D>().velocity = initialDirection * speed;
    }

    private void DestroyBullet()
    { //Уничтожение объекта пули
        PhotonNetwork.Destroy(gameObject);

    }
    public void OnTriggerEnter2D(Collider2D collision)
    {
        // Only the owner resolves a hit, so effects spawn and the destroy happens once, not on
        // every client.
        if (!photonView.IsMine) // Если данный сетевой объект пули не принадлежит текущему клиенту
        {
            return;
        }

        // Barret and Grenade bullets pass through boxes; only Barret leaves an effect at the
        // contact point.
        if (collision.CompareTag("Box"))
        {
            if (nameBullet == "BarretBullet" || nameBullet == "GrenadeBullet")
            {
                if (nameBullet == "BarretBullet")
                {
                    Vector3 spawnPosition = collision.ClosestPoint(transform.position);
                    PhotonNetwork.Instantiate(boxEffect.name, spawnPosition, Quaternion.identity);
                }

                return;
            }
            else
            {
                PhotonNetwork.Destroy(gameObject);
            }
           
        }

        // Grenade bullets ignore walls, while every other bullet ends on a wall.
        if (collision.CompareTag("Wall"))
           
        {
            if (nameBullet == "GrenadeBullet")
            {
                return;
            }
            else
            {
                PhotonNetwork.Destroy(gameObject);
            }
        }

        if (collision.CompareTag("Player"))
        {
            // The grenade reuses the boxEffect prefab as its blast effect.
            if (nameBullet == "GrenadeBullet")
            {
                // Создаем взрывной эффект
                Vector3 spawnPosition = collision.ClosestPoint(transform.position);
                PhotonNetwork.Instantiate(boxEffect.name, spawnPosition, Quaternion.identity);
            }
            // Полностью удаляем пулю
            PhotonNetwork.Destroy(gameObject);
        }
         
    }
}
