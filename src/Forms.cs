/// <summary>
/// Global enums for how a form object is built or shown, where it is output, and the role of the
/// viewer.
/// </summary>
public enum FormObjectMode {
    Build = 1,
    View = 2,
    Edit = 3
}

public enum FormObjectOutputType {
    Screen = 1,
    Pdf = 2,
    Spreadsheet = 3
}

public enum FormObjectUserRole {
    /// <summary>
    /// None is 0, so an unset role field reads as None.
    /// </summary>
    None = 0,
    Applicant = 1,
    Delegate = 2,
    Reviewer = 3,
    Administrator = 4
}
