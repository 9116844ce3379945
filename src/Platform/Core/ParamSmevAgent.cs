using System.Collections.Generic;

namespace IS.GTNExpert.Platform.Core.Data.Param
{
    /// <summary>
    /// Параметры проверки УИН для агента СМЭВ
    /// </summary>
    public class ParamSmevAgent
    {
        /// <summary>
        /// Идентификатор сохраняемого начисления
        /// </summary>
        public long Id { get; set; }

        public long Operation_Id { get; set; }

        public List<UserRights> UserRights { get; set; }

        public Inspector Inspector { get; set; }

        public Inspectorate Inspectorate { get; set; }

        public int RegionCode { get; set; }

        public string ResolutionSerie { get; set; }

        public long ResolutionNumber { get; set; }
    }
}
