namespace VelneTra.SynchronizationService
{
    using System.CodeDom.Compiler;
    using System.ServiceModel;

    using EvidenceTranserObjects;

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(ConfigurationName="SynchronizationService.ISynchronizationService")]
    public interface ISynchronizationService
    {
        [OperationContractAttribute(Action="http://tempuri.org/ISynchronizationService/GetTableUser", ReplyAction="http://tempuri.org/ISynchronizationService/GetTableUserResponse")]
        UserDto[] GetTableUser();
        [OperationContractAttribute(Action="http://tempuri.org/ISynchronizationService/GetTableCalendar", ReplyAction="http://tempuri.org/ISynchronizationService/GetTableCalendarResponse")]
        EventDto[] GetTableCalendar();
        [OperationContractAttribute(Action="http://tempuri.org/ISynchronizationService/GetTableCategory", ReplyAction="http://tempuri.org/ISynchronizationService/GetTableCategoryResponse")]
        AgeCategoryDto[] GetTableCategory();
        [OperationContractAttribute(Action="http://tempuri.org/ISynchronizationService/GetTableCalendarCategory", ReplyAction="http://tempuri.org/ISynchronizationService/GetTableCalendarCategoryResponse")]
        CalendarCategoryDto[] GetTableCalendarCategory();
        [OperationContractAttribute(Action="http://tempuri.org/ISynchronizationService/GetTableWeightCategory", ReplyAction="http://tempuri.org/ISynchronizationService/GetTableWeightCategoryResponse")]
        WeightCategoryDto[] GetTableWeightCategory();
        [OperationContractAttribute(Action="http://tempuri.org/ISynchronizationService/GetTableCategoryWeightCategory", ReplyAction="http://tempuri.org/ISynchronizationService/GetTableCategoryWeightCategoryResponse")]
        AgeCategoryWeightCategoryDto[] GetTableCategoryWeightCategory();
        [OperationContractAttribute(Action="http://tempuri.org/ISynchronizationService/GetTableClub", ReplyAction="http://tempuri.org/ISynchronizationService/GetTableClubResponse")]
        ClubDto[] GetTableClub();
        [OperationContractAttribute(Action="http://tempuri.org/ISynchronizationService/GetTableLocation", ReplyAction="http://tempuri.org/ISynchronizationService/GetTableLocationResponse")]
        LocationDto[] GetTableLocation();
    }
}
