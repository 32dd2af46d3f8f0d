/*
 * Two character genders, MALE at zero and FEMALE at one.
 */
namespace Mivalix.Controllers
{
    public enum Gender
    {
        MALE,
        FEMALE
    }
}
