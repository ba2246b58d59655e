/*
 * Shows the player's money in short big-integer form. It is set once in Start and again on every
 * OnChangeMoneyAction, and the listener unsubscribes on destroy.
 */
using Numerics;
using UnityEngine;
using UnityEngine.UI;

public class MoneyListener : MonoBehaviour
{
    public Text MoneyText;
    void Start(){
        // If no Text is assigned, the one on the same object is used.
        if(MoneyText == null){
            MoneyText = GetComponent<Text>();
        }

        MoneyText.text = new UnityBigInteger(PlayerData.Instance.Money).Short;
        ObserverPattern.instance.OnChangeMoneyAction += MoneyUpdate;
    }

    private void MoneyUpdate(string value){
        MoneyText.text = new UnityBigInteger(value).Short;
    }

    void OnDestroy(){
        ObserverPattern.instance.OnChangeMoneyAction -= MoneyUpdate;
    }
}
