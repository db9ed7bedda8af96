/*
 * Button support switches, compiled into every caller because they are const.
 */
namespace ZenlaVio
{
    static class Constants
    {
        public const bool SUPPORT_BUTTON = true;
        public const bool SUPPORT_A673F_BUTTON = false;
    }
}
