/*
 * Holds the paging filters for companies, weighbridges and radiation products, each filtered by
 * text fields alone.
 */
namespace NordeFen.UnattendedWeighing.QueryService.DTO.ParameterSettingManagement
{
    public class CompanyByPageDto : PageDtoBase
    {
        public string Name { get; set; }
        public string Code { get; set; }
    }
}

namespace NordeFen.UnattendedWeighing.QueryService.DTO.UnattendedWeighingManagement
{
    public class WeighbridgeByPageDto : PageDtoBase
    {
        public string Name { get; set; }
        public string Location { get; set; }
    }

    public class RadiationProductDto : PageDtoBase
    {
        public string ProductName { get; set; }
    }
}
