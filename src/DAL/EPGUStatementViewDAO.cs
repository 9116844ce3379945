/*
 * Reads EPGU statement view rows from the unit of work's set, looked up by statement id.
 */
using System.Linq;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.EPGU.Interface;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.EPGU.Interface
{
    /// <summary>
    /// DAO заявлений ЕПГУ
    /// </summary>
    public interface IEPGUStatementViewDAO
    {
        EPGUStatementView GetByPguId(string pguId);
    }
}

namespace IS.GTNExpert.DAL.EPGU
{
    /// <summary>
    /// DAO заявлений ЕПГУ
    /// </summary>
    public class EPGUStatementViewDAO : AbstractDAO<EPGUStatementView>, IEPGUStatementViewDAO
    {
        public EPGUStatementViewDAO(UnitOfWorkBase uow)
            : base(uow)
        {
        }

        public EPGUStatementView GetByPguId(string pguId)
        {
            // Returns null when no row has this PguId; there is no ordering, so which of several
            // matching rows comes back is not fixed.
            return Set.FirstOrDefault(x => x.PguId == pguId);
        }
    }
}
