/*
 * Enums for notification kinds, organizational unit kinds, ranking methods, submission statuses
 * and review statuses.
 */
namespace ZalmeTra.App.Models {
    /// <summary>
    /// Every member has an explicit integer, so a stored number keeps its meaning if members are
    /// reordered or inserted.
    /// </summary>
    public enum NotificationType {
        Incomplete = 1,
        DocumentsRequired = 2,
        Regrets = 3,
        Award = 4
    }

    public enum OrganizationalUnitType {
        Department = 0,
        Division = 1,
        ThematicCenter = 2
    }

    /// <summary>
    /// Values 0 to 2 are ranking variants and 3 to 5 are scoring variants. Each group covers All,
    /// MinimumNumber and OpenNumber.
    /// </summary>
    public enum RankingMethod {
        RankAll = 0,
        RankMinimumNumber = 1,
        RankOpenNumber = 2,
        ScoreAll = 3,
        ScoreMinimumNumber = 4,
        ScoreOpenNumber = 5
    }

    /// <summary>
    /// NoStatus is 0, the default of an unset field of this type.
    /// </summary>
    public enum SubmissionStatus {
        NoStatus = 0,
        Saved = 1,
        Submitted = 2,
        Returned = 3,
        Resubmitted = 4
    }

    /// <summary>
    /// Values run from 0 to 16 without gaps, with NoStatus as the default 0.
    /// </summary>
    public enum ReviewStatus {
        NoStatus = 0,
        NotEligible = 1,
        PendingApplicantUpdate = 2,
        PendingWelvirioUpdate = 3,
        Accepted = 4,
        Deferred = 5,
        Submitted = 6,
        Resubmitted = 7,
        Awarded = 8,
        Alternate = 9,
        NotFunded = 10,
        PendingDocuments = 11,
        Triaged = 12,
        Invited = 13,
        NotInvited = 14,
        PrirariaCandidate = 15,
        Selected = 16
    }
}
