/*
 * Handles debug clicks that TestController attaches to build and repair buttons, editing the
 * shared island data for one building index and raising Build or Repair events.
 */
using UnityEngine;
using UnityEngine.EventSystems;

//测试界面按钮的处理器
public class TestButtonHandler : MonoBehaviour,IPointerClickHandler {
    public int index;
    public TestButtonType type;

    public void OnPointerClick(PointerEventData eventData)
    {
        IslandData data = Global.islandData;
        //点击了造建筑的按钮
        if (type == TestButtonType.Build)
        {
            //如果不是最高级
            if (data.buildings[index] < 5)
            {
                //等级加一，开始造建筑，并显示五星闪烁效果
                data.buildings[index]++;
                data.buildingsStatus[index]= BuildingStatus.Undamaged;

                // targetLevel is the already raised level, so a building at level 4 reaches the
                // cap of 5 and later clicks do nothing.
                EventCenter.Invoke("Build", Utils.Hash("index", index, "isShowStar", true, "targetLevel", Global.islandData.buildings[index]));
            }
        }
        //点击修复建筑按钮
        else if (type == TestButtonType.Repair)
        {
            //切换建筑的破损状态
            int status = data.buildingsStatus[index] == BuildingStatus.Undamaged ? BuildingStatus.Damage : BuildingStatus.Undamaged;
            // Any status other than Undamaged, including one raised by a simulated attack, flips
            // back to Undamaged.
            data.buildingsStatus[index] = status;
            //发送修复的通知
            EventCenter.Invoke("Repair", index);
        }
    }
}
