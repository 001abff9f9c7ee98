/*
 * User gender choices, where None (0) is the default value of an unset field.
 */
namespace Analytics
{
    public enum UserGender
    {
        None,
        Male,
        Female
    }
}
