/*
 * Moves a creature around the orthographic camera view and hands control back to CockRoachManager
 * when it leaves. Activate shows it with a fresh lifetime. Update then walks it between random
 * points inside the view, pausing a random time at each, and once the lifetime is spent sends it
 * one view width past the left or right edge. Arriving there, or being killed, calls Disactivate,
 * which parks it off-screen, restarts the manager's wait and hides the object.
 */
using Assets.Scripts.MenuGui.MainGuiMenu;
using UnityEngine;

public class CockroachScript : MonoBehaviour
{
    [Header("Время передышки, с")]
    [SerializeField] private float maxWaitTime;
    [Header("Скорость движения")]
    [SerializeField] private float speed = 3;
    [Header("Сколько бегает по экрану, с")]
    [SerializeField] private float lifetime = 20;
    [Header("Время ожидания перед выбеганием, c")]
    [SerializeField] private float defaultWaitTimeInSeconds = 80;
    private float currentWaitTimeInSeconds = 80;
    private float lifetimeTimer;
    private bool runningOut;
    private bool isDead;
    private Vector3 target;
    private Bounds camBounds;
    private bool canMove = true;
    private Animator anim;

    void Awake()
    {
        // The view bounds are computed once, before the manager's Start can deactivate the
        // creature, so changing the screen size or moving the camera later is not reflected.
        camBounds = OrthographicBounds(GameController.Instance.MainCamera);
        target = transform.position;
        currentWaitTimeInSeconds = defaultWaitTimeInSeconds;
        Disactivate();
    }
    /// <summary>
    /// Height is twice orthographicSize and width is height times the screen aspect. E.g. size 5 on
    /// a 1920x1080 screen gives 10 by about 17.78, centred on the camera in x and y, with zero
    /// depth. A perspective camera gets empty bounds at the origin.
    /// </summary>
    public static Bounds OrthographicBounds(Camera camera)
    {
        if (!camera.orthographic)
        {
            Debug.Log(string.Format("The camera {0} is not Orthographic!", camera.name), camera);
            return new Bounds();
        }

        var camPos = camera.transform.position;
        float x = camPos.x;
        float y = camPos.y;

        float cameraHeight = camera.orthographicSize * 2;

        float aspect = (float)Screen.width / Screen.height;
        var cameraWidth = cameraHeight * aspect;
        var cameraDepth = cameraHeight;
        Bounds bounds = new Bounds(
            new Vector3(x, y, 0),
            new Vector3(cameraWidth, cameraDepth, 0));
        return bounds;
    }

    public void StartMove()
    {
        canMove = true;
    }

    public void Activate()
    {
        lifetimeTimer = lifetime;
        gameObject.SetActive(true);
        runningOut = false;
        isDead = false;
        StartMove();
    }

    public void Disactivate()
    {
        // Parks the object one view width left of the view's left edge, level with its bottom
        // edge.
        transform.position = new Vector3(camBounds.min.x - camBounds.size.x, camBounds.min.y, transform.position.z);
        CockRoachManager.Instance.RoachRunningOut(defaultWaitTimeInSeconds);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// isDead halts movement in Update; GiveMoney opens the ScreenRaven screen before the usual
    /// restart of the wait.
    /// </summary>
    public void Kill()
    {
        isDead = true;
        GiveMoney();
        Disactivate();
        gameObject.SetActive(false);
    }

    public void GiveMoney()
    {
        GUIController.Instance.showScreen<ScreenRaven>(false);
    }

    void Update()
    {
        lifetimeTimer -= Time.deltaTime;

        if (!isDead)
        {
            if (canMove)
            {
                // A distance of 1 counts as arrival. The body turns gradually towards the target
                // and moves along its own x axis, so it curves into its path.
                if (Vector3.Distance(transform.position, target) > 1)
                {
                    Vector3 direction = target - transform.position;
                    float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                    Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.forward);
                    // Rotate to face the target.
                    transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * speed);
                    // Move forward towards the target.
                    transform.Translate(Time.deltaTime * speed, 0, 0);
                }
                else
                {
                    if (lifetimeTimer > 0)
                    {
                        canMove = false;
                        // Movement stops for a random 0 to maxWaitTime seconds while the next
                        // target is picked inside the view.
                        Invoke("StartMove", Random.Range(0, maxWaitTime));
                        target = new Vector3(Random.Range(camBounds.min.x, camBounds.max.x), Random.Range(camBounds.min.y, camBounds.max.y), transform.position.z);
                    }
                    else
                    {
                        if (!runningOut)
                        {
                            // Random.Range(0, 2) returns 0 or 1, picking the left or right exit
                            // with equal chance; y stays the same.
                            target = new Vector3(Random.Range(0, 2) == 0 ? camBounds.min.x - camBounds.size.x : camBounds.max.x + camBounds.size.x, transform.position.y, transform.position.z);
                            runningOut = true;
                        }
                        else
                        {
                            Disactivate();
                        }
                    }
                }
            }
        }
    }
}
