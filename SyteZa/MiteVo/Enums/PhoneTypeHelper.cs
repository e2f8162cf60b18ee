namespace SyteZa.MiteVo.Enums
{
    public static class PhoneTypeHelper
    {
        public static bool IsMobile(this PhoneType type)
        {
            return type == PhoneType.MobileWork || type == PhoneType.MobilePersonal;
        }
        /// <summary>
        /// Поддерживает ли тип телефона голосовые вызовы (false для факса).
        /// </summary>
        public static bool SupportsVoiceCalls(this PhoneType type)
        {
            // Every type except Fax counts as voice-capable.
            return !(type == PhoneType.Fax);
        }
    }
}
