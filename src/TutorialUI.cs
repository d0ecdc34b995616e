/*
 * A lazily created singleton overlay that runs tutorial steps. LoadData reads a JSON text asset
 * once into a table keyed by step. Show(step) resets the overlay, chooses a bubble, image or
 * text/arrow presentation and sends "OnStepStart" to an event listener GameObject. A click, a
 * small rightward drag or the step's delay calls Next, which hides or keeps the overlay and sends
 * "OnStepEnd". MOVE steps instead chain straight into Show for the next step. While a step runs,
 * EnableCollision(false) turns off input on the other UICameras and cameraList_ remembers them for
 * restoring; Update keeps the arrow on its viewport position and handles Escape.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialUI : MonoBehaviour
{   
    public GameObject guideArrow;
    public GameObject cutOut0;
    public GameObject cutOut1;

    public UICamera rootCamera;

    public GameObject textObject;
    public GameObject imageObject;
    public GameObject customObject;   // ver 11 - character create

    public GameObject descObject;

    public UISprite fringerSprite;

    public UILabel textLabel;
    public UITexture imageTexture;
    public ArrowUI arrow;

    public GameObject tooltipButton;

    // ver 11 - createcharachter
    public GameObject focusObj;
    
    public CharacterDragUI characterDragUI = null;
    
    private static TutorialUI instance_;
    /// <summary>
    /// Keyed by step number and filled once per instance by LoadData.
    /// </summary>
    private Dictionary<int, TutorialData> dataTable_ = new Dictionary<int, TutorialData>();
    /// <summary>
    /// These are the UICameras whose collision this overlay switched off. IsPlaying treats a
    /// non-empty list as a running tutorial.
    /// </summary>
    private List<UICamera> cameraList_ = new List<UICamera>();
    private GameObject eventListener_;

    /// <summary>
    /// This is a viewport position. Update turns it into the arrow's world position every frame
    /// while arrowPositionAssigned_ is true.
    /// </summary>
    private Vector3 arrowPosition_;
    private bool arrowPositionAssigned_ = false;
    /// <summary>
    /// While false, Update calls EnableCameraCollision(false) each frame, so UICameras created
    /// after the step began are disabled too.
    /// </summary>
    private bool cameraCollision_ = true;

    public int currentStep_;
    public TUTORIAL_TYPE currentAction_;
    /// <summary>
    /// Set for bubble steps and for desc-only steps. It makes HideDesc leave the overlay open.
    /// </summary>
    private bool isTooltip_;

    /// <summary>
    /// Only overwritten by steps whose reward is positive, so it keeps the last positive reward
    /// seen.
    /// </summary>
    private int rewardItem_;

    public GameObject dim;

    public static Camera tempMainCamera = null;

    void OnDestroy()
    {
        instance_ = null;
    }

    /// <summary>
    /// An early return when the table already has entries keeps the asset from being parsed twice.
    /// </summary>
    private void LoadData()
    {
        if (dataTable_.Count != 0)
        {
            return;
        }

        // Tracks whether the current object set "next". If it did not, the step defaults to step +
        // 1.
        bool nextFlag = false;
        TutorialData data = null;

        TextAsset tmpText = AssetBundleLoader.Load("text/data/tutorialData.txt", typeof(TextAsset)) as TextAsset;
        StringDictionary strDic = new StringDictionary("tutorialData.txt");

        LitJson.JsonReader reader = new LitJson.JsonReader(tmpText.text);
        while (reader.Read())
        {
            if (JsonUtil.IsObjectStartToken(reader))
            {
                // Each JSON object start begins a fresh step, and the properties that follow fill
                // it in.
                data = new TutorialData();
                nextFlag = false;
            }
            else if (JsonUtil.IsObjectEndToken(reader))
            {
                if (!nextFlag)
                {
                    // For example, an object with step 5 and no "next" gets next = 6.
                    data.next = data.step + 1;
                }
                // Dictionary.Add throws when two objects share a step number.
                dataTable_.Add(data.step, data);
            }
            else if (JsonUtil.IsPropertyToken(reader))
            {
                if (JsonUtil.IsPropertyName(reader, "step"))
                {
                    data.step = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "action"))
                {
                    // Maps the action string to TUTORIAL_TYPE. Unrecognised strings are logged and
                    // leave the enum's default value.
                    string action = JsonUtil.GetValue(reader);

                    if (action == "move")
                    {
                        data.action = TUTORIAL_TYPE.MOVE;
                    }
                    else if (action == "freeMove")
                    {
                        data.action = TUTORIAL_TYPE.FREE_MOVE;
                    }
                    else if (action == "drag")
                    {
                        data.action = TUTORIAL_TYPE.MOVE_DRAG;
                    }
                    else if (action == "attack")
                    {
                        data.action = TUTORIAL_TYPE.ATTACK;
                    }
                    else if (action == "box")
                    {
                        data.action = TUTORIAL_TYPE.ATTACK_BOX;
                    }
                    else if (action == "skill")
                    {
                        data.action = TUTORIAL_TYPE.SKILL;
                    }
                    else if (action == "skip")
                    {
                        data.action = TUTORIAL_TYPE.SKIP;
                    }
                    // ver 11
                    else if (action == "tag")
                    {
                        data.action = TUTORIAL_TYPE.TAG;
                    }
                    else if (action == "friend_tag")  // ver 20.1
                    {
                        data.action = TUTORIAL_TYPE.FRIEND_TAG;
                    }
                    else if (action == "explanation")
                    {
                        data.action = TUTORIAL_TYPE.EXP;
                    }
                    else if (action == "keep")
                    {
                        data.action = TUTORIAL_TYPE.KEEP;
                    }
                    else
                    {
                        Debug.Log("Tutorial data has invalid action: step(" + data.step + ") action(" + action + ")");
                    }
                }
                else if (JsonUtil.IsPropertyName(reader, "text"))
                {
                    // Text, desc and bubble values are keys looked up in the string dictionary,
                    // while image is stored raw as a path fragment.
                    data.text = strDic.Get(JsonUtil.GetValue(reader));
                }
                else if (JsonUtil.IsPropertyName(reader, "target"))
                {
                    // "x,y" marks a 2D UI coordinate with z forced to -2, and "x,y,z" marks a
                    // world position. For example, "100,50" gives (100, 50, -2) with is2DCoord
                    // true.
                    float[] pos = CommonUtil.ParseStrToFloatArray(",", JsonUtil.GetValue(reader));
                    data.target.x = pos[0];
                    data.target.y = pos[1];

                    if (pos.Length > 2)
                    {
                        data.target.z = pos[2];
                        data.is2DCoord = false;
                    }
                    else
                    {
                        data.is2DCoord = true;
                        data.target.z = -2f;
                    }
                    
                    data.showArrow = true;
                }
                else if (JsonUtil.IsPropertyName(reader, "next"))
                {
                    // An explicit "next" overrides the step + 1 default applied at object end.
                    data.next = JsonUtil.GetValueInt(reader);
                    nextFlag = true;
                }
                else if (JsonUtil.IsPropertyName(reader, "dir"))
                {
                    data.dir = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "delay"))
                {
                    data.delay = JsonUtil.GetValueFloat(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "image"))
                {
                    data.image = JsonUtil.GetValue(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "desc"))
                {
                    data.desc = strDic.Get(JsonUtil.GetValue(reader));
                }
                else if (JsonUtil.IsPropertyName(reader, "bubble"))
                {
                    data.bubble = strDic.Get(JsonUtil.GetValue(reader));
                }
                else if (JsonUtil.IsPropertyName(reader, "reward"))
                {
                    data.reward = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "cercle"))
                {
                    // Parsed the same way as "target" and into the same field, so whichever of the
                    // two comes last in the object sets the position. This one sets showCercle
                    // instead of showArrow.
                    float[] pos = CommonUtil.ParseStrToFloatArray(",", JsonUtil.GetValue(reader));
                    data.target.x = pos[0];
                    data.target.y = pos[1];

                    if (pos.Length > 2)
                    {
                        data.target.z = pos[2];
                        data.is2DCoord = false;
                    }
                    else
                    {
                        data.is2DCoord = true;
                        data.target.z = -2f;
                    }

                    data.showCercle = true;
                }
            }
        }
    }

    public static bool IsVisible()
    {
        // Checking instance_ first avoids creating the overlay just to answer false.
        if (null == instance_)
            return false;

        return instance.gameObject.activeSelf;
    }

    public static bool IsPlaying()
    {
        if (null == instance_)
            return false;

        if (instance.gameObject.activeSelf == false)
            return false;

        // Being active is not enough. Other cameras must currently be disabled by this overlay for
        // it to count as playing.
        if (instance.cameraList_.Count == 0)
            return false;

        return true;
    }

    public static void InputLock()
    {
        // Shows the overlay with every element hidden and input taken from the other cameras, so
        // input is blocked without showing a step. Accessing instance creates the overlay if
        // needed.
        instance.gameObject.SetActive(true);
        instance.HideUI();

        instance.EnableCollision(false);
    }

    public static void Show(int step, GameObject eventListener = null)
    {
        // 캐릭터 생성 튜토리얼은 ver11으로 바뀌었으므로 공통 로직으로 실행!
        
        Debug.Log("[TutorialUI] Show step:" + step + " currentStep:" + FriendManager.instance.myData.tutorial_step);
        instance.currentStep_ = step;

        // The previous listener is kept unless a new non-null one is passed, which lets Next chain
        // steps with the same listener.
        if (instance.eventListener_ == null || eventListener != null)
            instance.eventListener_ = eventListener;

        // The table must be loaded before the step lookup below.
        instance.LoadData();

        instance.gameObject.SetActive(true);
        instance.cutOut0.SetActive(false);
        instance.cutOut0.SetActive(false);
        // Input on the other cameras is disabled before the step lookup, so this also happens for
        // a missing step.
        instance.EnableCollision(false);

        // Clears the previous step's tracked arrow position so that Update stops moving the arrow
        // until a new one is set.
        instance.arrowPositionAssigned_ = false;
        instance.customObject.SetActive(false);

        instance.descObject.SetActive(false);

        instance.isTooltip_ = false;
        TooltipUI.Hide();

        // ver 11 create character
        instance.focusObj.SetActive(false);

        instance.tooltipButton.SetActive(false);

        OnDim(false);

        if (instance.dataTable_.ContainsKey(step) == false)
        {
            // A missing step is logged and returns before any listener notification, delay or
            // reward handling.
            Debug.Log("Tutorial Data MISSING! : " + step);
            return;
        }

        // ver 11 create character - action에 따른 이미지 보여주기
        TutorialData tutorialData = instance.dataTable_[step];

        // ver 11 create character - tooltip 없이 알아서 이벤트가 넘어가도록
        instance.currentAction_ = tutorialData.action;

        // ver 4.5.7 image보다 tooltip이 우선하도록
        if (!string.IsNullOrEmpty(tutorialData.bubble))
        {
            // A bubble outranks an image and text. The text and arrow are hidden, and isTooltip_
            // is set so HideDesc will not close the overlay.
            instance.textObject.SetActive(false);
            instance.arrow.gameObject.SetActive(false);
            instance.isTooltip_ = true;

            // title과 content가 나누어진 ui중에 해당 step에 맞는 ui를 보여준다.(ex: TutorialBubble_01,TutorialBubble_02...)
            TooltipUI.ShowBubble(tutorialData.bubble, Vector3.one);
            instance.tooltipButton.SetActive(true);
        } 
        else if (!string.IsNullOrEmpty(tutorialData.image))
        {
            // ver 11 create charachter - custom image 
            instance.imageObject.SetActive(true);
            instance.textObject.SetActive(false);
            instance.arrow.gameObject.SetActive(false);
            // The image is loaded from the asset bundle path "tutorial/" plus the step's image
            // value.
            instance.imageTexture.mainTexture = AssetBundleLoader.Load("tutorial/" + tutorialData.image, typeof(Texture)) as Texture;
        }

        else
        {
            // Clears any texture left by an earlier image step.
            instance.imageTexture.mainTexture = null;
            instance.imageObject.SetActive(false);

            if (!string.IsNullOrEmpty(tutorialData.text))
            {
                instance.textObject.SetActive(true);
                instance.arrow.gameObject.SetActive(false);
                // CustomizeText fills format placeholders for a few specific steps.
                instance.textLabel.text = CustomizeText(tutorialData);
            }
            else
            {
                instance.textObject.SetActive(false);
            }

            if (tutorialData.showArrow)
            {
                instance.arrow.gameObject.SetActive(true);

                // ver11: 2d공간 절대좌표
                if (!tutorialData.is2DCoord)
                {
                    // A world target goes through the main camera to a viewport point, and Update
                    // then maps that point onto the root UI camera each frame.
                    Vector3 pos = Camera.main.WorldToViewportPoint(tutorialData.target);
                    SetArrowPosition(pos);
                }
                else
                {
                    Vector3 tempPos = tutorialData.target;

                    // A 2D target is doubled and used as a local position. For example, (100, 50,
                    // -2) becomes (200, 100, -2).
                    tempPos.x = tempPos.x * 2.0f;
                    tempPos.y = tempPos.y * 2.0f;

                    instance.arrow.gameObject.transform.localPosition = tempPos;
                }

                // ver11 move_drag : drag를 하는 tutorial data의 경우
                UIButton button = instance.arrow.gameObject.GetComponentInChildren<UIButton>();
                // With no text, the arrow's button is enabled, and it shows the click marker
                // unless the action is MOVE_DRAG, which gets the drag marker. With text, only the
                // circle is shown in click mode.
                if (string.IsNullOrEmpty(tutorialData.text))
                {
                    button.isEnabled = true;
                    instance.arrow.Show(tutorialData.action != TUTORIAL_TYPE.MOVE_DRAG == true);
                }
                else
                {
                    instance.arrow.Show(true, true);
                }
            }
            else
            {
                instance.arrow.gameObject.SetActive(false);
            }

            //ver 11: 조이스틱 튜토리얼에서만 사용
            if(!string.IsNullOrEmpty(tutorialData.desc))
            {
                instance.descObject.SetActive(true);
                UILabel label = instance.descObject.GetComponentInChildren<UILabel>();
                label.text = CustomizeDesc(tutorialData);

                UISprite tempSprite = instance.descObject.GetComponentInChildren<UISprite>();
                // The background's x scale follows the label's printed width plus 30. For example,
                // a label 200 wide gives an x scale of 230.
                CommonUtil.SetLocalScaleX(tempSprite.gameObject, CommonUtil.CalculatePrintedSize(label).x + 30.0f);


                // descobject를 보여줄 때 arrow 같은 다른 튜톨리얼object를 보여주지 않을 경우에만 카메라 충돌과 isTooltip을 건드린다
                if(tutorialData.showArrow == false)
                {
                    // A desc without an arrow gives input back to the other cameras so the screen
                    // underneath stays usable, and it marks the step as tooltip-like.
                    instance.EnableCollision(true);
                    instance.isTooltip_ = true;
                }
            }

            if(tutorialData.showCercle)
            {
                // This runs after the arrow block, so a step with a circle ends up showing the
                // circle-only mode at the circle's position.
                instance.arrow.gameObject.SetActive(true);

                if (!tutorialData.is2DCoord)
                {
                    Vector3 pos = Camera.main.WorldToViewportPoint(tutorialData.target);
                    SetArrowPosition(pos);
                }
                else
                {
                    Vector3 tempPos = tutorialData.target;

                    tempPos.x = tempPos.x * 2.0f;
                    tempPos.y = tempPos.y * 2.0f;

                    instance.arrow.gameObject.transform.localPosition = tempPos;
                }

                // 동그라미만 보여준다
                instance.arrow.Show(isClick : true, onlyCircle : true);
            }
        }
        if (null != instance.eventListener_)
        {
            // Sent after the UI is set up, so the listener sees the step's final layout. A
            // listener without a handler is ignored.
            instance.eventListener_.SendMessage("OnStepStart", tutorialData, SendMessageOptions.DontRequireReceiver);
        }

        if (tutorialData.delay > 0)
        {
            // The coroutine is started by name so that OnClick and OnDrag can cancel it with
            // StopCoroutine("DelayRoutine").
            instance.StartCoroutine("DelayRoutine", tutorialData.delay);
        }

        // ver 15.2 pet튜토리얼에서 보상 아이템 처리
        if (tutorialData.reward > 0)
        {
            instance.rewardItem_ = tutorialData.reward;
        }
    }

    /// <summary>
    /// For the listed steps, inserts a character name, a grade or the player's nick into the text's
    /// format placeholders. If a lookup returns null, the step falls through to the raw text. For
    /// step 3507, {0} is the grade and {1} the name.
    /// </summary>
    private static string CustomizeText(TutorialData data)
    {
        switch (data.step)
        {
            // ver11 create character 테스트 문구 수정
            case 24:
            case 300:
                CharacterData temp = FriendManager.instance.GetTutorialRewardCharacter(1);
                if (null != temp)
                {
                    return string.Format(data.text, temp.name);
                }
                break;

            // ver11 create character 테스트 문구 수정
            case 404:
                CharacterData temp404 = FriendManager.instance.GetMyCharacterDataBySlotIndex(3);
                if (null != temp404)
                {
                    return string.Format(data.text, temp404.name);
                }
                break;

            // ver11 : create character 튜토리얼 3단계에서 카드 랜덤 생성된 캐릭터 표시
            case 3507:
                int grade = CharacterDataManager.GetCharacterGrade(CharacterId.TutorialComposeReward);
                return string.Format(data.text, grade, CharacterDataManager.GetCharacterName(CharacterId.TutorialComposeReward));
            
            // ver11 : create character 튜토리얼 3단계에서 카드 획득 완료후 캐릭터 이름 표시
            case 3508:
                return string.Format(data.text, CharacterDataManager.GetCharacterName(CharacterId.TutorialComposeReward));

            // ver11 : create character 텀스 수정을 위해 중간에 마이닉네임 출력
            case 32:
            case 100:
                return string.Format(data.text, FriendManager.instance.myData.nick);
        }

        return data.text;
    }

    public static void Hide()
    {
        if (null == instance_)
            return;

        // Restores the other cameras' input before deactivating, so input is not left blocked.
        instance.EnableCollision(true);
        instance.gameObject.SetActive(false);
    }

    /// <summary>
    /// Closes the overlay only when a desc is showing and the step is not a tooltip step.
    /// </summary>
    public static void HideDesc()
    {
        if (null == instance_)
            return;

        if (instance.isTooltip_ == true)
        {
            return;
        }

        if (instance.descObject.activeSelf == false)
        {
            return;
        }

        instance.EnableCollision(true);
        instance.gameObject.SetActive(false);
    }

    public static void SetArrowPosition(Vector3 viewportPos)
    {
        // Only stores the value; Update applies it next frame, treating it as a viewport point of
        // the root UI camera.
        instance.arrowPositionAssigned_ = true;
        instance.arrowPosition_ = viewportPos;
    }

    public static void SetArrowPosition(GameObject pivot, float offsetX = -0.1f, float offsetY = 0.1f)
    {
        Vector3 pos = pivot.transform.position;
        // Projects the pivot through the camera that renders layer 10.
        Camera cam = NGUITools.FindCameraForLayer(10);
        pos = cam.WorldToViewportPoint(pos);
        // Offsets are doubled in viewport units. The defaults move the point 0.2 left and 0.2 up.
        pos.x = pos.x + (offsetX * 2f);
        pos.y = pos.y + (offsetY * 2f);

        SetArrowPosition(pos);
    }

    public static void SetDragArrowPosition(Vector3 viewportPos)
    {
        instance.arrowPositionAssigned_ = true;
        instance.arrowPosition_ = viewportPos;
    }

    public static void ShowArrow(Vector3 pos)
    {
        instance.gameObject.SetActive(true);
        instance.imageObject.SetActive(false);
        instance.textObject.SetActive(false);
        instance.arrow.gameObject.SetActive(true);
        instance.customObject.SetActive(false);

        UIButton button = instance.arrow.gameObject.GetComponentInChildren<UIButton>();
        // The arrow is shown for pointing only; its button is disabled so it does not take clicks.
        button.isEnabled = false;

        Vector3 viewPortPos = Camera.main.WorldToViewportPoint(pos);

        SetArrowPosition(viewPortPos);
    }

    // ver 11 - createcharacter
    public static void ShowCustomPage()
    {
        // Replaces all other content with the custom page object, leaving the dim and collision as
        // they are.
        instance.imageObject.SetActive(false);
        instance.textObject.SetActive(false);
        instance.arrow.gameObject.SetActive(false);
        instance.customObject.SetActive(true);
    }
    
    IEnumerator DelayRoutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        
        // Advances the step after the delay, exactly as a click would.
        Next();
    }
    
    void Update()
    {
        if (!cameraCollision_)
            EnableCameraCollision(cameraCollision_);

        if (arrowPositionAssigned_)
        {
            // Converts the viewport position to world space on the root UI camera and flattens z
            // to 0.
            Vector3 arrorPos = rootCamera.cachedCamera.ViewportToWorldPoint(arrowPosition_);
            arrorPos.z = 0f;

            instance.arrow.gameObject.transform.position = arrorPos;
        }

        if(!Plugins.chartboost.ChartboostEscapeFlag)
        {
            // Escape opens the exit prompt only while a tutorial is playing and while the
            // Chartboost escape flag is clear.
            if (IsPlaying() && Input.GetKeyDown(KeyCode.Escape))
            {
                AudioManager.PlaySFX("click_01");
                Plugins.common.ShowExit();
            }
        }
    }

    void OnClick()
    {
        // Cancels a pending delay so that Next is not called a second time when the timer ends.
        StopCoroutine("DelayRoutine");
        Next();

        AudioManager.PlaySFX("click_01");
    }

    void OnDrag(Vector2 delta)
    {
        // Any drag cancels the delay, even one that does not advance the step.
        StopCoroutine("DelayRoutine");

        // Only a small rightward drag advances: 0 < x < 20 and -5 < y < 5. For example, (10, 2)
        // advances, while (25, 0) or (-3, 0) do not.
        if (delta.x > 0f && delta.x < 20f && delta.y > -5f && delta.y < 5f)
        {
            Next();
            instance.arrow.gameObject.SetActive(false);
        }
    }
    
    void Next()
    {
        // Reads the table entry for currentStep_, the step most recently passed to Show.
        TutorialData currentData = instance.dataTable_[currentStep_];

        Debug.Log("Next = " + currentStep_ + "==" + currentData.action);

        // movement 튜토리얼은 controller에 반응해서 명확하게 종료될 수 있는 경우가 아니면 스킵
        if (currentData.action == TUTORIAL_TYPE.MOVE)
        {
            // A MOVE step ends and immediately shows its next step, leaving the overlay open and
            // skipping the hide below.
            if (null != eventListener_)
            {
                eventListener_.SendMessage("OnStepEnd", currentData, SendMessageOptions.DontRequireReceiver);
            }

            Show(currentData.next, eventListener_);
            return;
        }

        if (!string.IsNullOrEmpty(currentData.bubble))
        {
            // ver 11 create charachter
            TooltipUI.Hide();
        }

        // ver 11 create character - 기본 튜토리얼창은 그대로 열어 놓고 UI만 숨기되 기존에 생성한 char object중 치명적인 방해가 되지 않는 모델 등이 가릴때 클릭이 되지 않도록 click관련 gameObject를 비활성화
        if (currentData.action == TUTORIAL_TYPE.KEEP)
        {
            // A KEEP step leaves the overlay active, with the other cameras still disabled, and
            // hides only its visuals. Any other action restores input and deactivates the overlay.
            HideUI();
        }
        else
        {
            instance.EnableCollision(true);
            instance.gameObject.SetActive(false);
        }

        if (null != eventListener_)
        {
            // Sent after hiding, so the listener can start the next step from this message.
            eventListener_.SendMessage("OnStepEnd", currentData, SendMessageOptions.DontRequireReceiver);
        } 
    }

    // ver 11 - create character : 튜토리얼 uiue만 숨김
    private void HideUI()
    {
        // Hides every content element and the dim, without changing collision or whether the
        // overlay is active.
        instance.cutOut0.SetActive(false);
        instance.cutOut0.SetActive(false);
        textObject.SetActive(false);
        imageObject.SetActive(false);
        customObject.SetActive(false);
        descObject.SetActive(false);

        this.arrow.gameObject.SetActive(false);

        // ver 11 - create character
        instance.focusObj.SetActive(false);
        
        OnDim(false);
    }

    // ver 11 - create character tutorial. 로비 여는 동작을 코드로 대신 실행해준다.
    private void MoveToLobby()
    {
        // Finishes the current step, then goes back one scene, and goes back once more if that
        // lands on Ready.
        Next();
        LobbySceneBase.instance.SwitchToPrevScene();

        if (LobbySceneBase.IsCurrentScene(LobbyScene.Ready) == true)
        {
            LobbySceneBase.instance.SwitchToPrevScene();
        }
    }

    // ver 11 - create character tutorial. 실전 게임 모드로 들어가는 동작을 코드로 대신 실행해준다.
    private void MoveToGameMode()
    {
        // Goes back to the lobby first, then opens the game mode scene.
        MoveToLobby();

        LobbySceneBase.instance.SwitchScene(LobbyScene.GameMode);
    }

    public int GetRewardItem()
    {
        return rewardItem_;
    }

    public void EnableCollision(bool enable)
    {
        // Remembering the flag lets Update keep re-applying it each frame.
        cameraCollision_ = enable;
        EnableCameraCollision(enable);
    }

    private void EnableCameraCollision(bool enable)
    {
        if (!enable)
        {
            // When disabling, the root camera is forced on. Every other camera with collision on
            // is turned off and recorded, while cameras already off are not recorded and so stay
            // off after a restore.
            UICamera[] cameraArr = GameObject.FindObjectsOfType(typeof(UICamera)) as UICamera[];
            for (int i = 0; i < cameraArr.Length; ++i)
            {
                if (null == cameraArr[i])
                    continue;

                if (cameraArr[i] == instance.rootCamera)
                {
                    cameraArr[i].EnableCollision(true);
                    continue;
                }

                if (cameraArr[i].IsCollisionEnabled())
                {
                    cameraArr[i].EnableCollision(false);
                    cameraList_.Add(cameraArr[i]);
                }
            }
        }
        else
        {
            // Restores only the recorded cameras, skips any that were destroyed, then clears the
            // list so IsPlaying reports false.
            for (int i = 0; i < cameraList_.Count; ++i)
            {
                if (null == cameraList_[i])
                    continue;

                cameraList_[i].EnableCollision(true);
            }
            cameraList_.Clear();
        }
    }

    /// <summary>
    /// Always returns the first step.
    /// </summary>
    public static int GetStepInLobby()
    {
        // ver 11 create character 튜토리얼 스킵으니까 튜토리얼 step 강제 진행할 필요 없으니 첫번쨰 튜토리얼 step만 보여지도록 수정
        return 1;
    }

    public static TutorialUI instance
    {
        get
        {
            // The first access loads the prefab and instantiates it. Static calls such as Show,
            // InputLock and OnDim therefore create the overlay, while IsVisible, IsPlaying, Hide
            // and HideDesc check instance_ first. OnDestroy clears the field, so the next access
            // creates a new overlay.
            if (null == instance_)
            {
                GameObject asset = AssetBundleLoader.Load("ui/TutorialUI.prefab", typeof(GameObject)) as GameObject;
                GameObject go = GameObject.Instantiate(asset, Vector3.zero, Quaternion.identity) as GameObject;

                instance_ = go.GetComponent<TutorialUI>();
            }
            return instance_;
        }
    }

    public static void OnDim(bool state, bool isClick = false)
    {
        instance.dim.SetActive(state);
        // The dim's collider follows isClick, not state, so the dim only catches clicks when
        // isClick is true.
        instance.dim.collider.enabled = isClick;
    }

    public static void OnCutout0(bool state, Vector3 scale, Vector3 pos, string textureName = "Black_16by16")
    {
        // The texture comes from the "tutorial/" folder in Resources, and the given scale is
        // doubled.
        instance.cutOut0.GetComponent<UITexture>().material.mainTexture = Resources.Load("tutorial/" + textureName, typeof(Texture)) as Texture;

        instance.cutOut0.SetActive(state);
        instance.cutOut0.transform.localScale = scale * 2f;
        instance.cutOut0.transform.position = pos;

        // The position is set in world space, then the local z is forced to -1.
        Vector3 tempPos1 = instance.cutOut0.transform.localPosition;
        tempPos1.z = -1.0f;
        instance.cutOut0.transform.localPosition = tempPos1;
    }

    // ver 11 - create character : cut out을 주어진 pos로 옮긴다
    public static void OnCutoutAtPos(bool state, Vector3 scale, Vector3 pos, string textureName = "Black_16by16")
    {
        // Unlike OnCutout0, the position is used as a local position as given, and z is not
        // adjusted.
        instance.cutOut0.GetComponent<UITexture>().material.mainTexture = Resources.Load("tutorial/" + textureName, typeof(Texture)) as Texture;

        instance.cutOut0.SetActive(state);
        instance.cutOut0.transform.localScale = scale * 2f;
        instance.cutOut0.transform.localPosition = pos;
    }
    
    // ver 11 - character create - TutorialUI도 외부에서 이벤트를 설정해줘서 해당 object에 SendMessage로 이벤트를 전달해준다.
    public void SetEventListener(GameObject listerner)
    {
        // Replaces the listener that receives OnStepStart and OnStepEnd.
        eventListener_ = listerner;
    }

    // ver 11 - create character
    private static string CustomizeDesc(TutorialData data)
    {
        // Returns the desc unchanged.
        return data.desc;
    }
}
