/*
 * Reads region options by id and interprets their stored text as a string or a flag.
 */
using System;
using System.Collections.Generic;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;
using IS.GTNExpert.Platform.DAL.Common.Interface;

namespace IS.GTNExpert.Platform.BLL
{
    /// <summary>
    /// Опции региона
    /// </summary>
    public class RegionOptionBLL : BaseBLL<RegionOption>, IGetOption
    {
        private readonly IRegionOptionDAO regionOptionDAO;

        public RegionOptionBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
            // One DAO is made at construction and reused for every lookup.
            regionOptionDAO = GetDAOFactory().GetDAO<RegionOptionDAO, IRegionOptionDAO>();
        }

        public RegionOption Get(long id)
        {
            return regionOptionDAO.Get(id);
        }

        public string GetOptionString(long id)
        {
            var option = Get(id);
            // A missing option and a null value both give an empty string.
            return option == null || option.ValueData == null ? string.Empty : option.ValueData;
        }

        public bool GetOptionBoolean(long id)
        {
            var value = GetOptionString(id).Trim();
            // Example: " TRUE " trims to TRUE and counts as on; "yes", "0" and a missing option
            // count as off.
            return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
