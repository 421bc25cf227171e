/*
 * Animates a number shown on a UILabel, or the fill amount of a UISprite, by letting HOTween tween
 * a public field of this object by name. On each update, the new field value is written to the
 * label or sprite. Each constructor sets only a label or only a sprite, so TweenNumber needs the
 * label constructors and TweenFillAmount needs the sprite one. Only the latest tween is kept, and
 * Dispose completes it.
 */
using UnityEngine;

public sealed class TweenLabelNumber : System.IDisposable
{
	
	private UILabel _labelNumber;
	private UISprite _spriteFill;
	public int _baseNumber;
	public long _baseLongNumber;
	private Holoville.HOTween.Tweener _tweenerRet;
	
	public TweenLabelNumber(int fromNumber, UILabel label)
	{
		_baseNumber = fromNumber;
		_labelNumber = label;
	}
	
	public TweenLabelNumber(long fromNumber, UILabel label)
	{
		_baseLongNumber = fromNumber;
		_labelNumber = label;
	}
    public TweenLabelNumber(int fromNumber, UISprite sprite)
    {
        _baseNumber = fromNumber;
        _spriteFill = sprite;
    }
	
	/// <summary>
	/// The int overload tweens _baseNumber, so it pairs with the int constructor; after the long
	/// constructor it would start from 0.
	/// </summary>
	public Holoville.HOTween.Tweener TweenNumber(int toNumber, Holoville.HOTween.EaseType easeType, float duration = 0.2f, string numFormat = "#,##0")
	{
		Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms().
							Prop("_baseNumber", toNumber).
							Ease(easeType).
							OnUpdate(delegate() 
		{
			if (numFormat.EndsWith("%")==false)
				_labelNumber.text = _baseNumber.ToString(numFormat);
			else
			{
				// For a format ending in "%", the value is multiplied by 0.01 into a float before
				// it is formatted, so 4250 is formatted as 42.5.
				float tempValue = _baseNumber * 0.01f;
				_labelNumber.text = tempValue.ToString(numFormat);
			}
			
		});
		_tweenerRet = Holoville.HOTween.HOTween.To(this, duration, parms);
		return _tweenerRet;
	}
	
	public Holoville.HOTween.Tweener TweenNumber(long toNumber, Holoville.HOTween.EaseType easeType, float duration = 0.2f, string numFormat = "#,##0")
	{
		Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms().
							Prop("_baseLongNumber", toNumber).
							Ease(easeType).
							OnUpdate(delegate() 
		{
			if (numFormat.EndsWith("%")==false)
				_labelNumber.text = _baseLongNumber.ToString(numFormat);
			else
			{
				float tempValue = _baseLongNumber * 0.01f;
				_labelNumber.text = tempValue.ToString(numFormat);
			}
			
		});
		_tweenerRet = Holoville.HOTween.HOTween.To(this, duration, parms);
		return _tweenerRet;
	}

	/// <summary>
	/// 只针对sprite fill此类，并不是说用UISprite的fill属性，不过也差不多啦~
	/// </summary>
	/// <returns>The fill amount.</returns>
	/// <param name="toNumber">To number.</param>
	/// <param name="easeType">Ease type.</param>
	/// <param name="duration">Duration.</param>
    public Holoville.HOTween.Tweener TweenFillAmount(int toNumber, Holoville.HOTween.EaseType easeType, float duration = 0.2f)
    {
        // The base number is in thousandths of a fill, so 500 shows as 0.5; the fill is set at
        // once so the bar starts there.
        _spriteFill.fillAmount = _baseNumber * 0.001f;
        Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms().
							Prop("_baseNumber", toNumber).
							Ease(easeType).
							OnUpdate(delegate() 
        {
            _spriteFill.fillAmount = _baseNumber * 0.001f;        
        });
        _tweenerRet = Holoville.HOTween.HOTween.To(this, duration, parms);
        return _tweenerRet;
    }

	public void Dispose()
	{
		// Completing the tween jumps it to its end value, so the display shows the target number
		// at once.
		if (_tweenerRet != null && !_tweenerRet.isComplete) {
			_tweenerRet.Complete();
			_tweenerRet = null;
		}
	}
}
