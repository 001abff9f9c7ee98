/// <summary>
/// Empty class with a constructor that does nothing.
/// </summary>
public class UserNotifyRateUs
{

    public UserNotifyRateUs()
    {

    }
}
