/*
 * Steps an integer shown in a text label up or down with two buttons, keeping it between 0 and
 * maxVal; the label text is the only stored value.
 */
using UnityEngine;
using UnityEngine.UI;

public class menuSetting : MonoBehaviour
{
    public Text counter;
    public Button increaseButton;
    public Button decreaseButton;

    public int maxVal;

    // Use this for initialization
    void Start()
    {
        increaseButton.onClick.AddListener(() => { this.increaseVal(); });
        decreaseButton.onClick.AddListener(() => { this.decreaseVal(); });
    }

    void increaseVal()
    {
        // int.Parse throws unless the label holds a plain integer. With maxVal 5, a label showing
        // 5 stays at 5.
        int nv = int.Parse(this.counter.text);

        if(nv < maxVal)
        {
            nv++;
            this.counter.text = nv.ToString();
        }
    }

    void decreaseVal()
    {
        int nv = int.Parse(this.counter.text);

        if (nv > 0)
        {
            nv--;
            this.counter.text = nv.ToString();
        }
    }
}
