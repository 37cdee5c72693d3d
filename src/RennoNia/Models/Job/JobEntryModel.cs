/*
 * Carries one job's data as plain settable properties: nullable ids for the job and its related
 * records, text shown beside them, boolean switches, and lists of PhraseItemModel options. The
 * class has no logic, so each value is whatever the code that fills it sets, and nothing here
 * keeps an id in step with its matching option list.
 */
using RennoNia.Models.Client;

namespace RennoNia.Models.Job;

public class JobEntryModel
{
    public int? JobId { get; set; }

    public string? Title { get; set; }
    public int? DepotId { get; set; }
    public int? ClientId { get; set; }

    public int? ProjectId { get; set; }

    public int? ContactId { get; set; }

    public int? LocationId { get; set; }

    /// <summary>
    /// byte? limits a status id to 0 through 255; UnionTypeId has the same range.
    /// </summary>
    public byte? JobStatusId { get; set; }

    public int? SiteAllowanceId { get; set; }

    public int? SupervisorEmployeeId { get; set; }

    public int? CreatedByEmployeeId { get; set; }
    public string? SiteClient { get; set; }

    public string? SiteContact { get; set; }

    public string? SiteContactMobile { get; set; }

    public string? SiteContactEmail { get; set; }

    public string? PlannerComments { get; set; }

    public string? PurchaseOrderNo { get; set; }

    public string? TMPNumber { get; set; }

    public string? MOANumber { get; set; }
    /// <summary>
    /// Held as text rather than as a date, so this model does no parsing or zone handling;
    /// CreatedDate is text too.
    /// </summary>
    public string? MOAExpiryDate { get; set; }

    public string? JobStatus { get; set; }

    public string? DepotName { get; set; }

    public bool ShowJobSiteAllowance { get; set; }

    public bool ShowJobSiteAllowanceValue { get; set; }

    public decimal? SiteAllowanceValue { get; set; }

    public string? CompanyName { get; set; }

    public bool CreditHold { get; set; }

    public bool TravelKm { get; set; }

    public string? ProjectName { get; set; }

    public string? ProjectPurchaseOrderNumber { get; set; }

    public string? ClientContact { get; set; }

    public string? ClientContactEmail { get; set; }

    public bool DocketEmailToJobContact { get; set; }

    /// <summary>
    /// Sits beside two sets of location text: the Location-prefixed properties, and
    /// JobLocationDescription, MelwayReference and Landmark. This class does not choose between
    /// them.
    /// </summary>
    public bool UseSavedLocation { get; set; }

    public string? LocationDescription { get; set; }

    public string? LocationMelwayReference { get; set; }

    public string? LocationLandmark { get; set; }

    public string? JobLocationDescription { get; set; }

    public string? MelwayReference { get; set; }

    public string? Landmark { get; set; }

    /// <summary>
    /// decimal? lets a missing coordinate be null rather than zero.
    /// </summary>
    public decimal? Latitude { get; set; }

    public decimal? Longitude { get; set; }

    public string? SupervisorName { get; set; }

    public string? CreatedByName { get; set; }

    public string? SiteAllowanceDescription { get; set; }

    public string? CreatedDate { get; set; }

    public byte? UnionTypeId { get; set; }

    public string? UnionTypeName { get; set; }

    public string? DocketEmail { get; set; }
    
    public bool DistanceWorkAllowance { get; set; }
    
    public int? BillingCompanyId { get; set; }
    
    public string? BillingCompanyName { get; set; }
    
    public bool MandatoryClientContact { get; set; }

    public bool MandatoryTMPCreatedBy { get; set; }
    
    public bool ShowPlansAndPermits { get; set; }
    public bool ShowTravel { get; set; }

    public bool MandatoryJobBillingCompany { get; set; }

    public List<PhraseItemModel>? Depots { get; set; }

    /// <summary>
    /// Uses ClientPhraseItemModel, whose ToCaptionedList overload leaves a null list null, unlike
    /// the PhraseItemModel lists beside it.
    /// </summary>
    public List<ClientPhraseItemModel>? Clients { get; set; }

    public List<PhraseItemModel>? Projects { get; set; }

    public List<PhraseItemModel>? ClientContacts { get; set; }

    public List<PhraseItemModel>? Locations { get; set; }

    public List<PhraseItemModel>? JobStatuses { get; set; }

    public List<PhraseItemModel>? SupervisorEmployees { get; set; }

    public List<PhraseItemModel>? SiteAllowances { get; set; }

    public List<PhraseItemModel>? UnionTypes { get; set; }

    public List<PhraseItemModel>? BillingCompanies { get; set; }
}
