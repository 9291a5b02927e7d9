/*
 * Each time it is enabled, fills three bars from the tank model's Player component, dividing each
 * stat by its cap in tankManager. For example, a health of 10 against a cap of 20 sets the bar
 * size to 0.5 and the label to "10/20". It depends on tankManager's static instance already having
 * been set.
 */
using UnityEngine;
using TanksMP;
using NorthWind;
using UnityEngine.UI;

public class tankStats : MonoBehaviour {

	public GameObject tankModel;

    public Scrollbar healthbar;
    public Scrollbar speedbar;
    public Scrollbar firebar;

    // Use this for initialization
    void Start ()
    {
	}

    void OnEnable()
    {
        healthbar.size = tankModel.GetComponent<Player>().health / tankManager.GetInstance().maxHealth;
        speedbar.size = tankModel.GetComponent<Player>().moveSpeed / tankManager.GetInstance().maxSpeed;
        firebar.size = tankModel.GetComponent<Player>().fireRate / tankManager.GetInstance().maxFire;

        // Every bar needs a child named "Value" that carries a Text component for the
        // "current/max" label.
        healthbar.transform.Find("Value").gameObject.GetComponent<Text>().text = tankModel.GetComponent<Player>().health + "/" + tankManager.GetInstance().maxHealth;
        speedbar.transform.Find("Value").gameObject.GetComponent<Text>().text = tankModel.GetComponent<Player>().moveSpeed + "/" + tankManager.GetInstance().maxSpeed;
        firebar.transform.Find("Value").gameObject.GetComponent<Text>().text = tankModel.GetComponent<Player>().fireRate + "/" + tankManager.GetInstance().maxFire;
    }
}
