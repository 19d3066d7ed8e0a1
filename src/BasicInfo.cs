/// <summary>
/// Holds a player's display data. getPic returns fbpic when cur_pic is 0 and otherwise cur_pic as
/// text, so 3 gives "3". name passes through Utils.ConvertText.
/// </summary>
public struct BasicInfo
{
    public string name;
    public int cur_pic;
    public string fbpic;
    public long money;
    public int cur_flag;

    public BasicInfo(string name,int cur_pic,string fbpic, long money, int cur_flag = 0)
    {
        this.name = Utils.ConvertText(name);
        this.cur_pic = cur_pic;
        this.fbpic = fbpic;
        this.money = money;
        this.cur_flag = cur_flag;
    }

    public string getPic()
    {
        return cur_pic == 0 ? this.fbpic : this.cur_pic.ToString();
    }
}
