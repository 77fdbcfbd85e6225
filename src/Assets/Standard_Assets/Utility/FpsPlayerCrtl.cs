/*
 * First-person controller. Each frame it moves the rigidbody with WASD, pitches the camera from
 * mouse Y within ±cameraRotationLimit, yaws the body from mouse X, and fires on left click. Start
 * saves the main camera's transparency sort settings and switches them to Default with a zero
 * axis; OnDestroy puts them back. A shot raycasts up to 100 units from the camera centre and
 * spawns a hit effect facing the surface normal. The Shooting flag blocks new shots for one
 * second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-gun settings: damage, carried and maximum ammo, magazine size and reload time.
/// </summary>
[System.Serializable]
public class GunInfo
{
    public int Damage;

    public int currentCarryBullet;
    public int MaxCarryBullet;

    public int ReloadMaxBullet;
    public float ReloadTime;
}

public class FpsPlayerCrtl : MonoBehaviour
{
    // 스피드 조정 변수
    [SerializeField]
    private float walkSpeed;

    [SerializeField]
    private float lookSensitivity;      // 민감도

    [SerializeField]
    private float cameraRotationLimit;
    private float currentCameraRotationX;

    // 필요한 컴포넌트
    [SerializeField]
    private Camera theCamera;
    private Rigidbody myRigid;

    [SerializeField]
    private Animator handleAni;
    [SerializeField]
    private bool Shooting;

    public GameObject hit_effect_prefab;

    public AudioSource audioSourse;

    [SerializeField]
    private GunInfo gunInfo;

    public TransparencySortMode defaultTransparencySortMode;
    public Vector3 defaultTransparencySortAxis;

    RaycastHit hit;

    void Start()
    {
        myRigid = GetComponent<Rigidbody>();

        defaultTransparencySortMode = Camera.main.transparencySortMode;
        defaultTransparencySortAxis = Camera.main.transparencySortAxis;
        Camera.main.transparencySortMode = TransparencySortMode.Default;
        Camera.main.transparencySortAxis = Vector3.zero;
    }

    void OnDestroy()
    {
        Camera.main.transparencySortMode = defaultTransparencySortMode;
        Camera.main.transparencySortAxis = defaultTransparencySortAxis;
    }

    // Update is called once per frame
    void Update()
    {
        Move();
        CameraRotation();
        CharacterRotation();

        // 발사 (카메라가 보는 중앙 화면에 발사됨)
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            if (!Shooting)
                StartCoroutine(Shoot());
        }
    }

    void Move()
    {
        // Opposite keys cancel, so A and D held together give 0.
        float _moveDirX = (Input.GetKey(KeyCode.A) ? -1 : 0) + (Input.GetKey(KeyCode.D) ? 1 : 0);
        float _moveDirZ = (Input.GetKey(KeyCode.S) ? -1 : 0) + (Input.GetKey(KeyCode.W) ? 1 : 0);

        Vector3 right = this.transform.right * _moveDirX;
        Vector3 forward = this.transform.forward * _moveDirZ;        

        // Normalizing keeps diagonals at walkSpeed: W plus D gives a length-1 direction rather
        // than about 1.41. With no keys, the zero vector stays zero.
        Vector3 _velocity = (right + forward).normalized * walkSpeed;
        myRigid.MovePosition(transform.position + _velocity * Time.deltaTime);

    }

    //좌우 캐릭터 회전
    void CharacterRotation()
    {
        float _yRotation = Input.GetAxisRaw("Mouse X");
        Vector3 _characterRotationY = new Vector3(0f, _yRotation, 0f) * lookSensitivity;
        myRigid.MoveRotation(myRigid.rotation * Quaternion.Euler(_characterRotationY));
        Debug.Log(myRigid.rotation);
        Debug.Log(myRigid.rotation.eulerAngles);
    }

    void CameraRotation()
    {
        float _xRotation = Input.GetAxisRaw("Mouse Y");
        float _cameraRotationX = _xRotation * lookSensitivity;
        // Subtracting makes mouse-up pitch the view up, since a negative X rotation looks upward
        // in Unity. A limit of 45 keeps the pitch within -45 to 45.
        currentCameraRotationX -= _cameraRotationX;
        currentCameraRotationX = Mathf.Clamp(currentCameraRotationX, -cameraRotationLimit, cameraRotationLimit);

        theCamera.transform.localEulerAngles = new Vector3(currentCameraRotationX, 0f, 0f);
    }

    IEnumerator Shoot()
    {
        Shooting = true;

        handleAni.SetTrigger("Shoot");
        audioSourse.Play();

        if(Physics.Raycast(theCamera.transform.position, theCamera.transform.forward, out hit, 100f))
        {
            Debug.Log(hit.collider.name);

            GameObject clone = Instantiate(hit_effect_prefab, hit.point, Quaternion.LookRotation(hit.normal));

            Animator ani = clone.GetComponent<Animator>();
            // The integer Range excludes the upper bound, so the effect variant is 0, 1 or 2.
            ani.SetInteger("Random", Random.Range(0, 3));

            Destroy(clone, 2f);
        }

        // Shooting stays true for this second, so clicks during it start no new shot.
        yield return new WaitForSeconds(1f);
        Shooting = false;
    }
}
