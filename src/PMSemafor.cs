/// <summary>
/// Counts nested Block calls, and IsBlocked is true while at least one is unmatched. Unblock never
/// takes the count below zero, so extra Unblock calls are ignored.
/// </summary>
public class PMSemafor
{
    private int semafor;

    private string name = string.Empty;

    public PMSemafor()
        : this("default")
    {

    }

    public PMSemafor(string name)
    {
        this.semafor = 0;
        this.name = name;
    }

    public string Name { get { return this.name; } }

    public bool IsBlocked
    {
        get
        {
            if (this.semafor > 0) return true;
            else return false;
        }
    }

    public void Block()
    {
        semafor++;
    }

    public void Unblock()
    {
        if (semafor > 0)
        {
            semafor--;
        }
    }
}
