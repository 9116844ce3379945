namespace IS.GTNExpert.Platform.Common.Utils.Mapping
{
    /// <summary>
    /// Копирование свойств между объектами
    /// </summary>
    public static class Mapper
    {
        /// <summary>
        /// Скопировать значимые и строковые свойства источника в приёмник того же типа
        /// </summary>
        public static void CopyObjectProperties(object source, object target)
        {
            foreach (var property in source.GetType().GetProperties())
            {
                if ((property.PropertyType.IsValueType || property.PropertyType == typeof(string)) && property.CanWrite)
                {
                    property.SetValue(target, property.GetValue(source));
                }
            }
        }
    }
}
