/*
 * Snaps an NGUI progress bar to fixed steps and shows the coin amount for the current step. It
 * reads UIProgressBar.current, so it only acts when called from the bar's own change callback.
 */
using UnityEngine;

public class CustomSlider : MonoBehaviour
{
    [SerializeField] UILabel coinLabel;
    int preValue = 0;

    float[] arrBets = new float[]{1,1.5f,2,2.5f,3};
    int[] arrCoins = new int[]{500,1000,1500,2000};
    //每一百分点如何分割依据这个step-----当20时划分成5格,40时划分成3格
    int step = 20;                
    int sliderBarUnit = 300;
    public void SetCurrentPercent()
    {
        int percent = 0;
        if(UIProgressBar.current!=null)
        {
            percent = Mathf.RoundToInt(UIProgressBar.current.value*100);
            if(percent!=0)
            {
                // With step 20, a value of 0.47 gives percent 47, then (47+20)/20 = 3, so the
                // value becomes 0.6 and the label shows arrCoins[2] = 1500. A value of 1.0 gives
                // 6, and Min(6,4)-1 picks 2000. A value of 0 leaves the label unchanged.
                percent = (percent+step)/step;                              //percent-总长度分成5格,第5格时再+step,再除以step后等于6,以便当最后一格时也能显示数字
                UIProgressBar.current.value = percent/(100.0f/step);        //算出第几格这个数+1再除以step,如果正确的话,就UIProgressBar.current.value就等于第几格了,这个差值scroll bar的格数
                // preValue keeps the label from being rewritten while the bar stays within the
                // same step.
                if(preValue!=percent)                                       //percent不一样时才改变数字
                {
                    preValue = percent;  
                    coinLabel.text = arrCoins[System.Math.Min(percent, arrCoins.Length)-1].ToString();
                }
            }
        }
    }
}
