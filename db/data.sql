-- First-run data for the grant-application site. Load after db/schema.sql into a fresh
-- database: psql -v ON_ERROR_STOP=1 -f db/data.sql

set search_path = cfd, public;

-- Organizational units: the source of users' department, division, grant unit and thematic
-- centres. Type: 0 Department, 1 Division (ParentId = its department), 2 ThematicCenter.
-- Only Editable units are listed on the Organizational Units admin page.
insert into Gm_OrganizationalUnits
    (OrganizationalUnitId, Type, Name, Code, ChiefFirstName, ChiefLastName, ChiefEmail, Active, Editable, Position, ParentId)
values
    (1, 0, 'Department of Medicine', 'MED',  'Maria',  'Santos',  'maria.santos@localhost',  true, true, 1, null),
    (2, 1, 'Division of Cardiology', 'CARD', 'Daniel', 'Okafor',  'daniel.okafor@localhost', true, true, 1, 1),
    (3, 0, 'Department of Surgery',  'SURG', 'Helen',  'Lindqvist', 'helen.lindqvist@localhost', true, true, 2, null),
    (4, 2, 'Cancer Center',          'CC',   'Rahul',  'Mehta',   'rahul.mehta@localhost',   true, true, 1, null);

-- Legacy departments (Departments admin pages, the reviewers-pool department filter and the
-- chief lookup by name), mirroring the departments above.
insert into Gm_Departments
    (DepartmentId, Name, Code, ChiefFirstName, ChiefLastName, ChiefEmail,
     FinanceAdminFirstName, FinanceAdminLastName, FinanceAdminEmail, Active, Position, ParentDepartmentId)
values
    (1, 'Department of Medicine', 'MED',  'Maria', 'Santos',    'maria.santos@localhost',
        'Paul', 'Reyes', 'paul.reyes@localhost', true, 1, null),
    (2, 'Department of Surgery',  'SURG', 'Helen', 'Lindqvist', 'helen.lindqvist@localhost',
        'Nora', 'Becker', 'nora.becker@localhost', true, 2, null);

-- Academic ranks for the profile drop-down. The names are the ones the code compares with:
-- the three professor ranks may apply to review, the last three have a mentor.
insert into Gm_AcademicRanks (AcademicRankId, Name, Position)
values
    (1, 'Professor', 1),
    (2, 'Associate Professor', 2),
    (3, 'Assistant Professor', 3),
    (4, 'Instructor', 4),
    (5, 'Research Fellow', 5),
    (6, 'Clinical Research Fellow', 6);

-- Grant types; GroupsController shows research categories when the type is named 'Scholars'.
insert into Gm_GrantTypes (GrantTypeId, Name, Active, Position)
values
    (1, 'Scholars', true, 1),
    (2, 'Pilot', true, 2);

-- The local administrator (also AutoLoginUserId 1). Login admin, password Admin#2026, hashed
-- by User.EncryptPassword (20-byte salt + 20-byte Rfc2898 key, base64).
insert into Gm_Users
    (UserId, "External", Login, EncryptedPassword, FirstName, LastName, Email,
     Administrator, Reviewer, Applicant, ProfileComplete, Active)
values
    (1, true, 'admin', '+mATt3vHksjYDXvvqmmk9oC+MUFxy0rDT5HH9LgY85vKT1b8IjeKyg==', 'Site', 'Administrator', 'admin@localhost',
     true, false, false, true, true);

-- Texts shown above and below the login form (edited on Settings.aspx).
insert into Gm_Settings (SettingId, SettingKey, StringValue)
values
    (1, 'LOGIN_PAGE_TOP_CONTENT',
        '<h2>Grant applications</h2><p>Sign in to apply for a grant, review applications or manage grants.</p>'),
    (2, 'LOGIN_PAGE_BOTTOM_CONTENT',
        '<p>No account yet? <a href="Users/Register.aspx">Register here</a>. For help, write to the grants office.</p>');

-- The rows above carry explicit ids; move each identity sequence past them.
select
    setval(pg_get_serial_sequence('cfd.gm_organizationalunits', 'organizationalunitid'), (select max(OrganizationalUnitId) from Gm_OrganizationalUnits)),
    setval(pg_get_serial_sequence('cfd.gm_departments', 'departmentid'), (select max(DepartmentId) from Gm_Departments)),
    setval(pg_get_serial_sequence('cfd.gm_academicranks', 'academicrankid'), (select max(AcademicRankId) from Gm_AcademicRanks)),
    setval(pg_get_serial_sequence('cfd.gm_granttypes', 'granttypeid'), (select max(GrantTypeId) from Gm_GrantTypes)),
    setval(pg_get_serial_sequence('cfd.gm_users', 'userid'), (select max(UserId) from Gm_Users)),
    setval(pg_get_serial_sequence('cfd.gm_settings', 'settingid'), (select max(SettingId) from Gm_Settings));

-- Users pages: the profile forms' academic rank list ends with "Other", which takes the rank
-- typed in the box beside it.
insert into Gm_AcademicRanks (Name, Position) values ('Other', 99);

-- Legacy thematic centres (Thematic Centers admin pages), mirroring the Cancer Center unit.
insert into Gm_ThematicCenters (ThematicCenterId, Name, Active, Position, Editable)
values
    (1, 'Cancer Center', true, 1, true);
select setval(pg_get_serial_sequence('cfd.gm_thematiccenters', 'thematiccenterid'), (select max(ThematicCenterId) from Gm_ThematicCenters));
