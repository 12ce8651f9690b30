using Autodesk.Revit.DB;

namespace RevitCompat
{
    /// <summary>
    /// Набор расширений, обеспечивающий совместимость с разными версиями Карнал.. то есть ревита
    /// </summary>
    public static class CategoryExtensions
    {
        /// <summary>
        /// BuiltInCategory до 2023 версии имеет тип int и в Category.Id находится в свойсве IntegerValue как
        /// int тип. При этом в елементейды помещается как long.
        /// 
        /// Обычно проблема возникает если BuiltInCategory сравнивают с категорией или ее ид.
        /// </summary>
        public static BuiltInCategory AsBuiltIn(this Category category)
        {
            if(category.Id == null)
            {
                return BuiltInCategory.INVALID;
            }

            // Built-in categories have negative ids; anything non-negative is a user or project
            // category.
            var id = category.Id.GetValue();

            // Values below int.MinValue cannot fit the int-based enum, so they are treated as
            // invalid rather than truncated.
            if(id >= 0 || id < int.MinValue)
            {
                return BuiltInCategory.INVALID;
            }

            return (BuiltInCategory)id;
        }
    }
}
