/*
 * Spins an 18-sector prize wheel. Start sets a random angle, and InitWheel shows the song object
 * and starts spinning. Update turns the wheel about −z and slows it. When the speed runs out,
 * EndSpinWheel reads the sector under the final angle and broadcasts its prize 0.3 s later.
 */
using UnityEngine;

public class WheelGameDrag : MonoBehaviour
{
    #region 自动转盘变量
    /// <summary>
    /// 时间控制标志，true表示减速
    /// </summary>
    private bool isRunning = false;
    /// <summary>
    /// 方向控制标志 true为左
    /// </summary>
    private bool isLeftDirection = false;

    /// <summary>
    /// 记录转盘旋转的旧的位置
    /// </summary>
    private Vector3 oldEulerAngles;

    private bool isInit = false;

    private bool isRotation = false;

    /// <summary>
    /// 转盘当前位置
    /// </summary>
    private float _wheelDegree;

    private Transform _transform;

    /// <summary>
    /// One prize per 20° sector; 18 × 20° = 360°.
    /// </summary>
    private int[] bonusBet = { 750, 370, 500, 1000, 250, 750, 5000, 750, 250, 7500, 500, 370, 2500, 1250, 370, 500, 4000, 250 };

    public float mDelta = 5;
    private Rigidbody mRb;
    private Vector3 _rotateForward = new Vector3(0, 0, -1);
    private Quaternion _origin = new Quaternion(0, 0, 0, 1);

    private static WheelGameDrag _inst;

    public static WheelGameDrag Inst
    {
        get { return _inst; }
    }

    #endregion
    #region 生命周期
    private float mInitSpeed;

    public Transform _ZhiZhenTran;

    void Awake()
    {
        _inst = this;
        _transform = transform;
        isRunning = false;
    }
    private void Start()
    {
        // Integer Range gives 5–354; remainders 8–12 of 20 move 3° away from 10, so 48 becomes 45
        // and 50 becomes 53.
        _wheelDegree = Random.Range(5, 355);
        if (_wheelDegree % 20 > 7 && _wheelDegree % 20 < 13)
        {
            if (_wheelDegree % 20 < 10)
                _wheelDegree = _wheelDegree - 3;
            else
                _wheelDegree = _wheelDegree+3;
        }
        oldEulerAngles = new Vector3(0, 0, _wheelDegree);
        transform.Rotate(oldEulerAngles);
    }

    private Vector3 zeroVec3 = Vector3.zero;



    #endregion
    #region 自定义方法
    void EndSpinWheel()
    {
        Transform song = transform.parent.Find("song");
        if (song != null) song.gameObject.SetActive(false);
        int bet = GetAngle(_transform.localRotation.eulerAngles.z);

        StartCoroutine(Utilities.DelayAction(0.3f, () =>
        {
            Messenger.Broadcast<int>("END_WHEEL_GAME", bet);
        }));
    }
    /// <summary>
    /// 判断角度，返回转盘指向区域的奖励
    /// </summary>
    /// <param name="z"></param>
    private int GetAngle(float z)
    {
        int bet = 100;
        // Euler z lies in [0, 360), so b is 0–17; z = 47 gives index 2, 500.
        int b = (int)(z / 20);
        bet = bonusBet[b];
        return bet;
    }

    private void Update()
    {
        if (!isRotation) return;

        transform.Rotate(_rotateForward * mInitSpeed * Time.deltaTime);
        // Speed drops by mDelta per frame, so from 600 at 5 the spin lasts 120 frames, whatever
        // the frame rate.
        mInitSpeed -= mDelta;
        if (mInitSpeed <= 0)
        {
            isRotation = false;
            EndSpinWheel();
        }
    }

    public void InitWheel()
    {
        isInit = false;
        // 600–649 degrees per second.
        mInitSpeed = Random.Range(600, 650);
        Transform song = transform.parent.Find("song");
        if (song != null)
            song.gameObject.SetActive(true);
        isRotation = true;
    }
    #endregion

}
