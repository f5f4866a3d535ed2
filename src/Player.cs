/*
 * Moves the pet around the room and plays its animations, with Update acting as a state machine
 * over several flags. Food on screen overrides everything and sends the pet running to the nearest
 * food. A tap moves it to the tap point or, when the pet itself is tapped, advances a trick;
 * otherwise it alternates between timed idles and random walks. FoodEatEnd, HideFukidashi and
 * SetDefaultPos change this state from outside, and the Exec coroutines drive scripted walk and
 * begging sequences that report back through a callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Player : MonoBehaviour
{
    public UnityEngine.UI.Text nameText;
    public GameObject tapEffectPrefab;
    public GameObject fukidashiImageObj;
    public UnityEngine.UI.Text fukidashiText;

    /// <summary>
    /// True when the goal lies to the right; the sprite then faces right through a negative
    /// localScale.x.
    /// </summary>
    [HideInInspector]
    public bool isFlip = false;
    
    /// <summary>
    /// Units per second for random walks; foodMoveSpeed is used for food runs and tap moves.
    /// </summary>
    private const float speed = 0.8f;
    private const float foodMoveSpeed = 4f;

    private const string playerNameSaveKey = "playerName";
    private const string AVAILABLE_TRICK_ID_SAVE_KEY = "AVAILABLE_TRICK_ID_SAVE_KEY";

    private FoodManager foodManager;
    private AppManager appManager;
    private TrickManager trickManager;
    private SpriteRenderer spriteRenderer;
    private Animator anim;
    /// <summary>
    /// Found by name; food and tap goals are offset so that this object, not the pivot, arrives at
    /// the target.
    /// </summary>
    private GameObject mousePosObj;
    private Vector3 goalPos;
    private Vector3 tapPos;
    private Vector3 tapGoalPos;
    private bool isMoving = false;
    private bool isMoveToTapPos = false;
    private bool isMoveToFood = false;
    private bool isDuringTrick = false;
    private bool isFoodEatEndWait = false;
    /// <summary>
    /// Seconds left before the next idle decision; it also times tricks and the eating pause.
    /// </summary>
    private float moveTimer = 0;
    private string currentAnimName;

    void Awake()
    {
        foodManager = FindObjectOfType<FoodManager>();
        appManager = FindObjectOfType<AppManager>();
        trickManager = FindObjectOfType<TrickManager>();
        // The speech bubble starts hidden and is shown only by a trick.
        fukidashiImageObj.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        anim = GetComponentInChildren<Animator>();
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        ReadyPlayerGraphic();
        UpdatePlayerNameText();
        StartMoveRandom();
    }

    // Update is called once per frame
    void Update()
    {
        // Cleared every frame and set again below only while food exists, so it also stays false
        // during the walk state.
        isMoveToFood = false;

        if (appManager.state == AppManager.STATE.WALK) return;

        //フードが存在
        if (foodManager.IsFoodExist() && !isFoodEatEndWait)
        {
            // Called every frame while food exists, so the pet keeps retargeting the nearest food;
            // SetPlayerAnimation drops the repeated run trigger. The flags below cancel any tap
            // move or trick.
            StartMoveToFood();
            isMoveToFood = true;
            isMoveToTapPos = false;
            isDuringTrick = false;
            fukidashiImageObj.SetActive(false);
        }

        if (isMoveToTapPos)
        {
            // Tap moves use the faster speed and end once the pet is within 0.1 units of the goal.
            transform.position = Vector2.MoveTowards(transform.position, goalPos, foodMoveSpeed * Time.deltaTime);
            if (Vector2.Distance(transform.position, goalPos) <= 0.1f)
            {
                isMoveToTapPos = false;
                EndMove();
            }
        }
        else if (isMoving && !isFoodEatEndWait)
        {
            float _speed = speed;
            if (isMoveToFood)
            {
                _speed = foodMoveSpeed;
            }

            transform.position = Vector2.MoveTowards(transform.position, goalPos, _speed * Time.deltaTime);
            // Food runs do not end here; they stop when FoodEatEnd clears isMoving.
            if (!isMoveToFood && Vector2.Distance(transform.position, goalPos) <= 0.1f)
            {
                EndMove();
            }
        }
        else
        {
            moveTimer -= Time.deltaTime;
            if (moveTimer <= 0)
            {
                //何もしない or 適当な場所まで歩く
                isDuringTrick = false;
                fukidashiImageObj.SetActive(false);

                // After eating, the pet stands for 4 seconds before the idle cycle resumes.
                if (isFoodEatEndWait)
                {
                    isFoodEatEndWait = false;
                    SetPlayerAnimation("stand");
                    moveTimer = 4;
                }
                else if (Random.Range(0, 2) == 0)
                {
                    // Random.Range(0, 2) yields 0 or 1, so idling and walking are equally likely;
                    // EndMove also sets a new timer of 2 to 8 seconds.
                    EndMove();
                }
                else
                {
                    StartMoveRandom();
                }
            }
        }
    }

    /// <summary>
    /// 適当な場所まで歩く
    /// </summary>
    private void StartMoveRandom()
    {
        isMoving = true;
        SetPlayerAnimation("walk");

        // Random targets stay within x -2.9..2.9 and y -3.4..2.4.
        float posX = Random.Range(-2.9f, 2.9f);
        float posY = Random.Range(-3.4f, 2.4f);
        goalPos = new Vector3(posX, posY, -0.1f);

        //移動方向を向く
        isFlip = goalPos.x > transform.position.x;
        // The scale is negated only when the current facing differs, so repeated calls do not
        // toggle the sprite back and forth.
        if (isFlip)
        {
            if (transform.localScale.x > 0)
            {
                transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
            }
        }
        else if (!isFlip)
        {
            if (transform.localScale.x < 0)
            {
                transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
            }
        }
    }

    /// <summary>
    /// フードの場所まで移動
    /// </summary>
    private void StartMoveToFood()
    {
        Debug.Log("StartMoveToFood");
        isMoving = true;
        SetPlayerAnimation("run");

        List<GameObject> foodList = foodManager.GetFoodObjList();

        //距離がもっとも近いフードを割り出す
        float tmpDist = 0;
        float nearDist = 0;
        // Reached from Update only after IsFoodExist; indexing the first entry needs at least one
        // food in the list.
        GameObject nearFoodObj = foodList[0];
        foreach (GameObject tmpFoodObj in foodList)
        {
            // Distances are measured from mousePosObj, not the pivot; a nearDist of 0 means no
            // candidate has been picked yet.
            tmpDist = Vector2.Distance(tmpFoodObj.transform.position, mousePosObj.transform.position);
            if (nearDist == 0 || nearDist > tmpDist)
            {
                nearDist = tmpDist;
                nearFoodObj = tmpFoodObj;
            }
        }

        goalPos = nearFoodObj.transform.position;

        //移動方向を向く
        isFlip = goalPos.x > transform.position.x;
        if (isFlip)
        {
            if (transform.localScale.x > 0)
            {
                transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
            }
        }
        else if (!isFlip)
        {
            if (transform.localScale.x < 0)
            {
                transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
            }
        }

        float goalPosOffsetX = transform.position.x - mousePosObj.transform.position.x;
        float goalPosOffsetY = transform.position.y - mousePosObj.transform.position.y;
        // Example: with the player at (1, 0), mouse_pos at (1.5, 0.2) and food at (0, 0), the
        // offset is (-0.5, -0.2). The pivot heads for (-0.5, -0.2), so mouse_pos ends on the food
        // if it keeps its offset.
        goalPos = new Vector3(goalPos.x + goalPosOffsetX, goalPos.y + goalPosOffsetY, goalPos.z);
    }

    /// <summary>
    /// マウスのいる場所まで移動
    /// </summary>
    private void StartMoveToTapPos()
    {
        goalPos = tapGoalPos;

        //移動方向を向く
        isFlip = goalPos.x > transform.position.x;
        if (isFlip)
        {
            if (transform.localScale.x > 0)
            {
                transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
            }
        }
        else if (!isFlip)
        {
            if (transform.localScale.x < 0)
            {
                transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
            }
        }
        float goalPosOffsetX = transform.position.x - mousePosObj.transform.position.x;
        float goalPosOffsetY = transform.position.y - mousePosObj.transform.position.y;
        goalPos = new Vector3(goalPos.x + goalPosOffsetX, goalPos.y + goalPosOffsetY, goalPos.z);

        //すでに目的地にいるならば、ここで終了
        if (Vector2.Distance(transform.position, goalPos) <= 0.1f) return;

        // If the goal is already within 0.1 units, the early return skips this, but isMoveToTapPos
        // is still set, so the next Update finds the goal reached and calls EndMove.
        isMoving = true;
        SetPlayerAnimation("run");
    }

    /// <summary>
    /// 移動を終了する
    /// </summary>
    private void EndMove()
    {
        string[] animList = new[] {
            "stand",
        };

        // animList holds one name, so index is always 0.
        int index = Random.Range(0, animList.Length);

        SetPlayerAnimation(animList[index]);
        isMoving = false;

        SetMoveTimer();
    }

    /// <summary>
    /// 移動タイマーをセットする
    /// </summary>
    private void SetMoveTimer()
    {
        // Float overload, so the timer lies between 2 and 8 seconds.
        moveTimer = Random.Range(2f, 8f);
    }

    /// <summary>
    /// フードを食べ終わったとき
    /// </summary>
    public void FoodEatEnd()
    {
        SetPlayerAnimation("eat");
        isFoodEatEndWait = true;
        isMoving = false;
        // Stops the walk and holds the eat animation for 1.8 seconds, after which Update switches
        // the pet to stand.
        moveTimer = 1.8f;
        AudioManager.Instance.PlaySe("eat", 1, 1);
    }

    /// <summary>
    /// プレイヤーのタップイベント
    /// </summary>
    public void OnUserTap()
    {
        // tapPos updates only while the button is held or was released this frame; otherwise the
        // previous tap is reused.
        if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
        {
            tapPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }

        //タップしたらエフェクトを出す
        Vector3 effectPos = new Vector3(tapPos.x, tapPos.y, 0);
        Instantiate(tapEffectPrefab, effectPos, Quaternion.identity);

        //あたり判定
        Collider2D col = Physics2D.OverlapPoint(tapPos);
        //もしヒットしていて、かつヒットしたのが自分なら
        if (col && col.gameObject == gameObject && !isMoveToFood && !foodManager.IsFoodExist())
        {
            // Tapping the pet itself plays a trick, but only when no food exists.
            PlayTrick();
        }
        else if (!isMoveToFood && !isDuringTrick && !foodManager.IsFoodExist())
        {
            // Other taps move the pet unless food or a trick is active; the target is clamped to x
            // -2.9..2.9 and y -5.68..2.8.
            tapGoalPos = new Vector2(
                Mathf.Clamp(tapPos.x, -2.9f, 2.9f),
                Mathf.Clamp(tapPos.y, -5.68f, 2.8f)
            );
            isMoveToTapPos = true;
            StartMoveToTapPos();
        }
    }

    /// <summary>
    /// プレイヤーのアニメーションを再生する
    /// </summary>
    /// <param name="animName">Anim name.</param>
    private void SetPlayerAnimation(string animName)
    {
        Debug.Log("SetPlayerAnimation:" + animName);

        // Skips a trigger equal to the last one sent, so repeated requests do not restart the
        // current animation.
        if (currentAnimName == animName) return;

        currentAnimName = animName;
        anim.SetTrigger(animName);
    }

    /// <summary>
    /// プレイヤーのグラフィックの準備
    /// </summary>
    private void ReadyPlayerGraphic()
    {
        mousePosObj = GameObject.Find("mouse_pos");
    }

    /// <summary>
    /// プレイヤー画像を反転
    /// </summary>
    private void SetFlip(bool isFlip)
    {
        float flipX = Mathf.Abs(transform.localScale.x);
        if (isFlip)
        {
            flipX *= -1;
        }
        transform.localScale = new Vector3(flipX, transform.localScale.y, transform.localScale.z);
    }

    /// <summary>
    /// SEを遅延再生する
    /// </summary>
    private IEnumerator DelayPlaySe(float delay, string se)
    {
        yield return new WaitForSeconds(delay);
        AudioManager.Instance.PlaySe(se, 1, 1);
    }

    /// <summary>
    /// さすってみた
    /// </summary>
    private void PlayTrick()
    {
        AudioManager.Instance.PlaySe("dog", Random.Range(0.95f, 1.05f), 1);

        //トリック中でないならリセットする
        if (!isDuringTrick)
        {
            // Progress carries over only while isDuringTrick holds, that is within the 3 or 0.2
            // second window set below; a later tap restarts the sequence.
            trickManager.ResetCurrentTrickId();
        }

        //芸の進行度を進める
        trickManager.ProgressCurrentTrickId();


        //本格的に芸を行う
        string animName = trickManager.GetCurrentTrickTrigger();
        // An empty trigger means the current step has no trick animation, so the pet only stands
        // briefly.
        if (animName != string.Empty)
        {
            isMoving = false;
            isMoveToTapPos = false;
            SetPlayerAnimation(animName);
            moveTimer = 3;
            isDuringTrick = true;
            fukidashiImageObj.SetActive(true);

            //吹き出しの座標の設定
            Vector3 subViewPortPoint = Camera.main.WorldToScreenPoint(new Vector3(transform.position.x , transform.position.y + 1.7f , transform.position.z));
            Vector2 localPoint = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(fukidashiImageObj.transform.parent.GetComponent<RectTransform>(), subViewPortPoint, Camera.main, out localPoint);
            fukidashiImageObj.GetComponent<RectTransform>().localPosition = localPoint;

            //吹き出しの文言の設定
            fukidashiText.text = "（" + trickManager.GetCurrentTrickName() + "）";
        }
        else
        {
            SetPlayerAnimation("stand");
            isMoving = false;
            isMoveToTapPos = false;
            moveTimer = 0.2f;
            // Set even without a trick, so a tap within the next 0.2 seconds continues the
            // progress.
            isDuringTrick = true;
        }
    }

    /// <summary>
    /// 吹き出しを隠す
    /// </summary>
    public void HideFukidashi()
    {
        fukidashiImageObj.SetActive(false);
        isDuringTrick = false;
    }

    public string GetPlayerName()
    {
        return PlayerPrefs.GetString(playerNameSaveKey, string.Empty);
    }

    public void SetPlayerName(string name)
    {
        PlayerPrefs.SetString(playerNameSaveKey, name);
        PlayerPrefs.Save();
        UpdatePlayerNameText();
    }

    private void UpdatePlayerNameText()
    {
        nameText.text = GetPlayerName();
    }

    public void SetWalkStartPos()
    {
        // Same point the first leg of ExecWalkAnimation heads away from.
        transform.position = new Vector2(-5.0f, 2.0f);
    }
    public void SetDefaultPos()
    {
        isMoving = false;
        isMoveToFood = false;
        isMoveToTapPos = false;
        isDuringTrick = false;
        isFoodEatEndWait = false;
        moveTimer = 0;
        transform.position = new Vector2(0.0f, 0.0f);
        // Clears every movement flag so that Update resumes from a fresh random walk at the
        // origin.
        StartMoveRandom();
    }

    /// <summary>
    /// Runs three legs at 7 units per second, each ending within 0.1 units of its goal; a 10-unit
    /// leg takes about 1.4 seconds. The first leg goes to (5, 2), the second from (5, -2) to (-5,
    /// -2), and with isFindItem a third goes from (-5, 0) to the centre, where the pet barks, jumps
    /// and sits. The callback is called on both paths.
    /// </summary>
    public IEnumerator ExecWalkAnimation(bool isFindItem , System.Action callback)
    {
        SetPlayerAnimation("run");
        float _speed = 7f;
        Vector2 walkGoalPos = new Vector2(5.0f, 2.0f);
        // SetFlip sets the facing directly from the absolute scale, instead of comparing positions
        // as the idle moves do.
        SetFlip(true);
        while (true)
        {
            transform.position = Vector2.MoveTowards(transform.position, walkGoalPos, _speed * Time.deltaTime);
            if (Vector2.Distance(transform.position, walkGoalPos) <= 0.1f)
            {
                //終点に到達したらループを抜ける
                break;
            }

            yield return null;
        }

        yield return new WaitForSeconds(1f);

        // Teleports to the lower row for the return leg.
        transform.position = new Vector2(5.0f, -2.0f);
        walkGoalPos = new Vector2(-5.0f, -2.0f);

        SetFlip(false);

        while (true)
        {
            transform.position = Vector2.MoveTowards(transform.position, walkGoalPos, _speed * Time.deltaTime);
            if (Vector2.Distance(transform.position, walkGoalPos) <= 0.1f)
            {
                //終点に到達したらループを抜ける
                break;
            }

            yield return null;
        }

        yield return new WaitForSeconds(1f);

        if (isFindItem)
        {
            transform.position = new Vector2(-5.0f, 0.0f);
            walkGoalPos = new Vector2(0.0f, 0.0f);
            SetFlip(true);

            while (true)
            {
                transform.position = Vector2.MoveTowards(transform.position, walkGoalPos, _speed * Time.deltaTime);
                if (Vector2.Distance(transform.position, walkGoalPos) <= 0.1f)
                {
                    //終点に到達したらループを抜ける
                    break;
                }

                yield return null;
            }

            //ワンと鳴く
            AudioManager.Instance.PlaySe("dog", 1, 1);

            //ジャンプ
            SetPlayerAnimation("jump");

            yield return new WaitForSeconds(1f);

            //おすわり
            SetPlayerAnimation("osuwari");

            yield return new WaitForSeconds(1f);

            callback();
        }
        else
        {
            callback();
        }
    }

    public IEnumerator ExecScroungeAnimation(System.Action callback)
    {
        Vector2 walkGoalPos = new Vector2(0.0f, 0.0f);
        float _speed = 7f;
        // Faces the centre before moving; true means facing right.
        SetFlip(walkGoalPos.x >= transform.position.x);

        while (true)
        {
            transform.position = Vector2.MoveTowards(transform.position, walkGoalPos, _speed * Time.deltaTime);
            if (Vector2.Distance(transform.position, walkGoalPos) <= 0.1f)
            {
                //終点に到達したらループを抜ける
                break;
            }

            yield return null;
        }

        // spin plays for 1.75 seconds, then the pet sits for 1 second before the callback fires.
        SetPlayerAnimation("spin");

        yield return new WaitForSeconds(1.75f);

        SetPlayerAnimation("osuwari");

        yield return new WaitForSeconds(1f);

        callback();
    }
}
