/*
 * Keeps the in-game HUD labels current. Lives are set once in Start, distance is pushed in by
 * SetDistance, and the jewel label is polled each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using GameFramework.Event;

public class HUDPanel : UIBase {
    private Text distanceField;
    private Text jewelField;
    private int lastJewelCount;

    void Start()
    {
        distanceField = transform.Find("distanceField").GetComponent<Text>();
        jewelField = GetChildComponent<Text>("jewelField");
        GetChildComponent<Text>("livesField").text = GameStatic.livesCount.GetValue().ToString();
    }

    public void SetDistance(int dist)
    {
        // Looked up here too, since SetDistance may run before Start has cached the field.
        if(distanceField == null)
        {
            distanceField = transform.Find("distanceField").GetComponent<Text>();
        }
        distanceField.text = dist.ToString();
    }

    void Update()
    {
        // lastJewelCount starts at 0, so the label is first written on a frame where the count is
        // not 0.
        if(lastJewelCount != GameStatic.jewelsCount.GetValue())
        {
            lastJewelCount = GameStatic.jewelsCount.GetValue();
            jewelField.text = lastJewelCount.ToString();
        }
    }
}
