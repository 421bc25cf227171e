/*
 * A single reel symbol that picks its sprite and text overlay from a type number, moves between
 * slots with HOTween, and shows win feedback. Awake caches the Shape and textAnim child renderers
 * with their starting colors and materials, which the Resume methods later restore after darkening
 * or material swaps. Start records a path around the symbol's bounds. The ShowChoice methods spawn
 * an effect from _RoundPrefab that travels that path until UnSetChoice removes it.
 */
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using DALROVAN.Data;

public class ReelItem : MonoBehaviour
{
    [SerializeField]
    private GameObject _RoundPrefab;

    [SerializeField]
    private bool _userFlowRay = false;

    public int idx;
    public int _type;
    /// <summary>
    /// Vertical distance between slots, so slot n sits at n times height.
    /// </summary>
    public float height = 1.2f;
    Transform tf;
    public Sprite[] sprites;
    SpriteRenderer shapeRenderer;
    SpriteRenderer textRenderer;
    GameObject _fxPoint = null;

    private Animation iconAnim;
    private Animation textAnim;

    Color oldColor;
    Color oldTextColor;

    public Reel lineScript;

    private Material shapeMat;
    private Material textMat;

    private Material whiteShader;
    private Material redShader;
    private Material yellowShader;
    List<Vector3> _listChoiceData = new List<Vector3>();
    void Awake()
    {
        tf = transform;
        shapeRenderer = tf.FindChild("Shape").GetComponent<SpriteRenderer> ();

        iconAnim = tf.FindChild("Shape").gameObject.GetComponent<Animation>();

        textRenderer = tf.FindChild("textAnim").GetComponent<SpriteRenderer> ();
        textAnim = tf.FindChild("textAnim").gameObject.GetComponent<Animation>();

        UnSetChoice();
        // Captured here, before any darkening, so ResumeSlotTileColor returns to the prefab's
        // colors.
        oldColor = shapeRenderer.color;
        oldTextColor = textRenderer.color;

        // Reading Renderer.material gives this renderer its own material instance; keeping it lets
        // ResumeSlotTileFluxayShader undo the material swaps.
        shapeMat = shapeRenderer.material;
        textMat = textRenderer.material;

        whiteShader = MaterialMan.Instance().WhiteShader;
        redShader = MaterialMan.Instance().RredShader;
        yellowShader = MaterialMan.Instance().YellowShader;
    }

    public void SetSortingOrder(int sortingOrder = 36)
    {
        shapeRenderer.sortingOrder = sortingOrder;

        // The text overlay draws one order above the shape, for example 37 over the default 36.
        if (textRenderer != null)
            textRenderer.sortingOrder = sortingOrder + 1;
    }

    public int GetSortingOrder()
    {
        return shapeRenderer.sortingOrder;
    }

    void Start()
    {
        // Corners go bottom-left, top-left, top-right, bottom-right at z -1. The loop repeats them
        // and the last point closes on the start, giving nine points and two laps. Bounds are read
        // only once, here.
        Vector3 checkPos = new Vector3(shapeRenderer.bounds.min.x,shapeRenderer.bounds.min.y,-1f);
        _listChoiceData.Add(checkPos);
        checkPos = new Vector3(shapeRenderer.bounds.min.x,shapeRenderer.bounds.max.y,-1f);
        _listChoiceData.Add(checkPos);
        checkPos = new Vector3(shapeRenderer.bounds.max.x,shapeRenderer.bounds.max.y,-1f);
        _listChoiceData.Add(checkPos);
        checkPos = new Vector3(shapeRenderer.bounds.max.x,shapeRenderer.bounds.min.y,-1f);
        _listChoiceData.Add(checkPos);
        for(int index = 0; index < 4; index++)
        {
            _listChoiceData.Add(_listChoiceData[index]);
        }
        _listChoiceData.Add(_listChoiceData[0]);
    }

    public void SetTileType(int type)
    {
        try
        {
            _type = type;
            // Types past the sprite array are mapped through PANDORA_ICON_GET_ID: an id of 11
            // shows as type 7, and any other id as type 0.
            if (type >= sprites.Length)
            {
                _type = PandoraConst.PANDORA_ICON_GET_ID((short)type);
                if (_type == 11)
                    _type = 7;
                else
                    _type = 0;
            }

            // Types 7, 8, 9 and 11 show a text overlay from sprites 12, 13, 14 and 15. For
            // example, type 9 hits case 10 and uses sprites[14]. Every other type hides the
            // overlay.
            switch(_type + 1)
            {
                case 10:
                textRenderer.enabled = true;
                textRenderer.sprite = sprites[14];
                    break;
                case 9:
                textRenderer.enabled = true;
                textRenderer.sprite = sprites[13];
                    break;
                case 8:
                textRenderer.enabled = true;
                textRenderer.sprite = sprites[12];
                    break;
                case 12:
                textRenderer.enabled = true;
                textRenderer.sprite = sprites[15];
                    break;
                default:
                    textRenderer.enabled = false;
                    textRenderer.sprite = null;
                    break;

            }
            shapeRenderer.sprite = sprites[_type];
        }
        catch (System.Exception e)
        {
            // Any failure, such as an index past the sprite array, is only logged, so the
            // renderers may be left partly updated.
            Debug.Log(e.Message);
        }
    }

    public void SetChoice(float t)
    {
        // Removes the previous effect first, so repeated calls do not stack effects.
        if (_fxPoint != null)
        {
            Destroy(_fxPoint);
            _fxPoint = null;
        }
        DrawSilhouette(t);
    }
    void DrawSilhouette(float t)
    {
        _fxPoint = Instantiate(_RoundPrefab) as GameObject;
        if (_fxPoint)
        {
            // The effect's "body" child must exist; its parent is placed under the shape's parent
            // transform.
            GameObject oBody = _fxPoint.transform.Find("body").gameObject;
            GameObject oParent = oBody.transform.parent.gameObject;
            oParent.transform.parent = shapeRenderer.transform.parent;
            oParent.SetActive(true);
            // The lap runs 0.05 s shorter than t, so with t 0.5 it ends at 0.45 s, just before
            // ShowChoice removes the effect.
            HOTweenExt.LinearPathMove(oParent, _listChoiceData.ToArray(), t - 0.05f, false, null);
        }
    }
    public void UnSetChoice()
    {
        if (_fxPoint != null)
        {
            _fxPoint.SetActive(false);
            try
            {
                DestroyObject(_fxPoint);
                _fxPoint = null;
            }
            catch(System.Exception e)
            {
                Debug.LogError(e.Message);
                Debug.LogException(e);
            }
        }
    }

    public void SetVisible()
    {
        shapeRenderer.sortingOrder = 30;
    }

    public int GetTileType()
    {
        return _type;
    }

    public void ShowChoice(float t = 0.5f, System.Action action = null)
    {
        SetChoice(t);
        // The effect lasts t seconds; then it is removed and action runs.
        StartCoroutine(Utilities.DelayAction(t, () =>{
            UnSetChoice();
            if(action != null)
                action();
        }));


        if(null != iconAnim)
        {
            // Plays "iconAnim" when the Animation has that clip, and otherwise falls back to
            // "LuckyVegasIconAnim".
            AnimationState aniState = iconAnim["iconAnim"];
            if(aniState != null)
                iconAnim.Play("iconAnim");
            else
                iconAnim.Play("LuckyVegasIconAnim");
        }
    }

    public void ShowChoice2(float t, System.Action action = null)
    {
        if(null != iconAnim)
        {
            AnimationState aniState = iconAnim["iconAnim"];
            if(aniState != null)
                iconAnim.Play("iconAnim");
            else
                iconAnim.Play("LuckyVegasIconAnim");
        }

        // The icon clip plays first. The effect starts 1.2 s later and is removed, with action
        // run, at t + 1.2 s.
        StartCoroutine(Utilities.DelayAction(1.2f, () =>{
            SetChoice(t);
        }));
        StartCoroutine(Utilities.DelayAction(t + 1.2f, () =>{
            UnSetChoice();
            if(action != null)
                action();
        }));

    }

    public void ShowChoiceNoFx(float t, System.Action action = null)
    {
        // Only the icon clip plays here, and no effect is drawn.
        if(null != iconAnim)
        {
            AnimationState aniState = iconAnim["iconAnim"];
            if(aniState != null)
                iconAnim.Play("iconAnim");
            else
                iconAnim.Play("LuckyVegasIconAnim");
        }
    }

    public void SetSlotTileColorDarken()
    {
        // Multiplies both sprites by 0.68 grey, while Darken2 uses the darker 0.38;
        // ResumeSlotTileColor undoes both.
        shapeRenderer.color = new Color(0.68f, 0.68f, 0.68f, 1);
        textRenderer.color = new Color(0.68f, 0.68f, 0.68f, 1);
    }

    public void SetSlotTileColorDarken2()
    {
        shapeRenderer.color = new Color(0.38f, 0.38f, 0.38f, 1);
        textRenderer.color = new Color(0.38f, 0.38f, 0.38f, 1);
    }

    public void ResumeSlotTileColor()
    {
        shapeRenderer.color = oldColor;
        textRenderer.color = oldTextColor;
    }

    public void SetSlotTileAnim(int iconIndex)
    {
        // Matches the _type + 1 values that SetTileType gives a text overlay.
        switch (iconIndex)
        {
            case 8:
            case 9:
            case 10:
            case 12:
                {
                    if (null != textAnim)
                        textAnim.Play("jpAnim");
                }
                break;
        }

        //特效
        if (_userFlowRay)
            SetSlotTileFluxayShader(iconIndex);
    }

    public void SetSlotTileFluxayShader(int iconIndex)
    {
        // Indices 2, 3, 6 and 9 get the yellow material, and 1, 4 and 5 the red one. 10 and 11
        // turn the shape white, while 12 changes only the text. Indices 7, 8 and any others keep
        // their current material.
        switch (iconIndex)
        {
            case 2:
            case 3:
            case 6:
            case 9:
                shapeRenderer.material = yellowShader;
                break;
            case 1:
            case 4:
            case 5:
                shapeRenderer.material = redShader;
                break;
            case 7:
            case 8:
                break;
            case 10:
            case 11:
                shapeRenderer.material = whiteShader;
                break;
            case 12:
                textRenderer.material = whiteShader;
                break;
        }
    }

    public void ResumeSlotTileFluxayShader()
    {
        shapeRenderer.material = shapeMat;
        textRenderer.material = textMat;
    }

    public void MoveTo(int seq)
    {
        // Jumps instantly, so seq 5 with height 1.2 puts the item at y 6.
        tf.localPosition = Vector3.up * (seq * height);
    }

    public void TweenMoveTo(int seq, int moveType)
    {
        // Type 2 slides linearly into slot seq in 0.065 s. Type 3 dips 0.4 slot below and bounces
        // into place, so seq 2 with height 1.2 goes to y 1.92 and then 2.4. Type 1 targets no slot
        // and only nudges the item up 0.12. Any other type does nothing.
        if (moveType == 2)
            TweenMove(tf, Vector3.up * (seq * height));
        else if (moveType == 3)
            TweenMove2Back(tf, tf.localPosition, Vector3.up * ((seq - 0.4f) * height), Vector3.up * (seq * height));
        else if (moveType == 1)
            DoRollRoot2Back(tf, Vector3.up * 0.12f + tf.localPosition);
    }

    void TweenMove(Transform tr, Vector3 desPos)
    {
        TweenParms parms = new TweenParms().Prop("localPosition", desPos);
        parms.Ease(EaseType.Linear);
        HOTween.To(tr, 0.065f, parms);
    }

    void TweenMove2Back(Transform tr, Vector3 pos1, Vector3 pos2, Vector3 pos3)
    {
        tr.localPosition = pos1;
        SequenceParms sp = new SequenceParms();
        Sequence sequence = new Sequence(sp);
        TweenParms parms = new TweenParms().Prop("localPosition", pos2).Ease(EaseType.Linear);
        // Both tweens sit in one sequence, so the bounce starts only after the 0.1 s approach.
        sequence.Append(HOTween.To(tr, 0.1f, parms));
        parms = new TweenParms().Prop("localPosition", pos3).Ease(EaseType.EaseOutBack);
        sequence.Append(HOTween.To(tr, 0.3f, parms));
        sequence.Play();

        //Jackpot Animation
        if (textRenderer.enabled && null != textAnim)
            textAnim.Play("jpUpAnim");
    }

    void DoRollRoot2Back(Transform tr, Vector3 pos)//回弹滚动
    {
        SequenceParms sp = new SequenceParms();
        Sequence sequence = new Sequence(sp);
        TweenParms parms = new TweenParms().Prop("localPosition", pos).Ease(EaseType.EaseInSine);
        // Moves by the given offset in 0.32 s, with no return step.
        sequence.Append(HOTween.To(tr, 0.32f, parms));
        sequence.Play();
    }

    public void TweenScale()//闪烁效果
    {
        // The original scale is saved so that, after 0.8 s at (1, 1, 0), the second step snaps
        // back to it in 0.01 s.
        Vector3 endV = tf.localScale;
        SequenceParms sp = new SequenceParms();
        Sequence sequence = new Sequence(sp);
        TweenParms parms = new TweenParms().Prop("localScale", new Vector3(1.0f, 1f, 0f)).Ease(EaseType.Linear);
        sequence.Append(HOTween.To(tf, 0.8f, parms));
        parms = new TweenParms().Prop("localScale", endV).Ease(EaseType.Linear);
        sequence.Append(HOTween.To(tf, 0.01f, parms));
        sequence.Play();
    }
}
