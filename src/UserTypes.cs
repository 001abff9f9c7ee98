/// <summary>
/// Account kinds, with none as 0, then user and facebook.
/// </summary>
public enum UserTypes
{
    none,
    user,
    facebook
}
