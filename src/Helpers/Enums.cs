/*
 * Runtime environment and user role enums, both numbered implicitly from 0.
 */
namespace ZalmeTra.App.Helpers {
    public enum RuntimeEnvironment {
        Development,
        Testing,
        Production
    }

    /// <summary>
    /// Here Administrator is 0, while FormObjectUserRole gives it 4.
    /// </summary>
    public enum UserRole {
        Administrator,
        Reviewer,
        Applicant,
        Delegate
    }
}
