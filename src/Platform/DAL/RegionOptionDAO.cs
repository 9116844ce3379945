using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.DAL.Common.Interface;

namespace IS.GTNExpert.Platform.DAL.Common
{
    /// <summary>
    /// Чтение опций региона
    /// </summary>
    public interface IGetOption
    {
        RegionOption Get(long id);

        /// <summary>
        /// Значение опции (пустая строка, если опции нет)
        /// </summary>
        string GetOptionString(long id);

        /// <summary>
        /// Включена ли опция ("1" или "true")
        /// </summary>
        bool GetOptionBoolean(long id);
    }

    /// <summary>
    /// DAO опций региона
    /// </summary>
    public class RegionOptionDAO : AbstractDAO<RegionOption>, IRegionOptionDAO
    {
        public RegionOptionDAO(UnitOfWorkBase uow)
            : base(uow)
        {
        }

        public RegionOption Get(long id)
        {
            return GetById(id);
        }
    }
}

namespace IS.GTNExpert.Platform.DAL.Common.Interface
{
    /// <summary>
    /// Интерфейс DAO опций региона
    /// </summary>
    public interface IRegionOptionDAO
    {
        RegionOption Get(long id);
    }
}
