-- The three report procedures as PostgreSQL functions, under the names and schemas their callers
-- use (Reports/Mentor.aspx.cs, ReviewersPool.aspx.cs, ReviewersStipend.aspx.cs). Each is called
-- as "select * from name(args)"; the arguments come by position, in the callers' order, and the
-- result columns carry the names of the row maps' properties (MentorRowMap,
-- ReviewersPoolRowMap, ReviewersStipendRowMap). A list argument is a comma-separated text of
-- names or ids (a stray "Any" in it matches nothing); NULL or an empty list means no filter.
--
-- Load after db/schema.sql: psql -v ON_ERROR_STOP=1 -f db/reports.sql

create schema ragon;
create schema calberel;

-- One row per active submitted (or resubmitted) application of the grant, or of every grant when
-- p_GrantId is NULL: the applicant and the mentor named on the application (the profile's
-- mentor when the application carries none).
create function cfd.MentorRows_Search(p_GrantId integer)
returns table (SubmissionId integer, UserId integer, FirstName text, LastName text, Degrees text,
               MentorName text, MentorEmail text)
language sql stable as $$
    select s.SubmissionId, u.UserId, u.FirstName, u.LastName, u.Degrees,
           coalesce(nullif(s.Mentor, ''), u.Mentor), u.MentorEmail
    from cfd.Gm_Submissions s
    join cfd.Gm_Forms f on f.FormId = s.FormId
    join cfd.Gm_Users u on u.UserId = s.CreatedForUserId
    where s.Active and s.SubmissionStatus in (2, 4)
      and (p_GrantId is null or f.GrantId = p_GrantId)
    order by u.LastName, u.FirstName, s.SubmissionId
$$;

-- One row per reviewer per grant they reviewed (sat in a group of one of its rounds), or one row
-- with GrantId 0 for a reviewer who reviewed none. A program argument that is true keeps the
-- reviewers eligible for it. p_DueDate and p_GrantIds narrow the reviewed grants to rounds due
-- on or after the date and to the listed grants; with either given, only reviewers with such a
-- grant are kept.
create function ragon.ReviewersPoolRows_Search(
    p_ReviewClaflin boolean, p_ReviewGoodman boolean, p_ReviewMartin boolean, p_ReviewMaoPsda boolean,
    p_ReviewMghMit boolean, p_ReviewScholars boolean, p_ReviewFmd boolean, p_ReviewTosteson boolean,
    p_ReviewCarreras boolean, p_ReviewEllison boolean, p_ReviewPew boolean, p_ReviewSmith boolean,
    p_ReviewDeliberative boolean, p_ReviewSacAbstracts boolean, p_ReviewPathways boolean,
    p_ReviewHood boolean, p_ReviewLandenberger boolean, p_ReviewMallinckrodt boolean, p_ReviewNih boolean,
    p_AcademicRanks text, p_Departments text, p_ReviewerIds text, p_DueDate timestamp, p_GrantIds text)
returns table (UserId integer, GrantId integer, FirstName text, LastName text, Degrees text, Email text,
               AcademicRank text, DepartmentName text, ThematicCenters text,
               ReviewClaflin boolean, ReviewGoodman boolean, ReviewMartin boolean, ReviewMaoPsda boolean,
               ReviewMghMit boolean, ReviewScholars boolean, ReviewFmd boolean, ReviewTosteson boolean,
               ReviewCarreras boolean, ReviewEllison boolean, ReviewPew boolean, ReviewSmith boolean,
               ReviewDeliberative boolean, ReviewSacAbstracts boolean, ReviewPathways boolean,
               ReviewHood boolean, ReviewLandenberger boolean, ReviewMallinckrodt boolean, ReviewNih boolean,
               CommentsAboutReviewer text, GrantName text)
language sql stable as $$
    select u.UserId, coalesce(rg.GrantId, 0), u.FirstName, u.LastName, u.Degrees, u.Email,
           u.AcademicRank, coalesce(dept.Name, u.DepartmentName),
           (select string_agg(tc.Name, ', ' order by tc.Name)
              from cfd.Gm_UserThematicCenters utc
              join cfd.Gm_OrganizationalUnits tc on tc.OrganizationalUnitId = utc.ThematicCenterId
             where utc.UserId = u.UserId),
           u.ReviewClaflin, u.ReviewGoodman, u.ReviewMartin, u.ReviewMaoPsda, u.ReviewMghMit,
           u.ReviewScholars, u.ReviewFmd, u.ReviewTosteson, u.ReviewCarreras, u.ReviewEllison,
           u.ReviewPew, u.ReviewSmith, u.ReviewDeliberative, u.ReviewSacAbstracts, u.ReviewPathways,
           u.ReviewHood, u.ReviewLandenberger, u.ReviewMallinckrodt, u.ReviewNih,
           u.CommentsAboutReviewer, rg.Name
    from cfd.Gm_Users u
    left join cfd.Gm_OrganizationalUnits dept on dept.OrganizationalUnitId = u.DepartmentId
    left join lateral (
        select distinct g.GrantId, g.Name
        from cfd.Gm_GroupMembers gm
        join cfd.Gm_Groups gr on gr.GroupId = gm.GroupId
        join cfd.Gm_Rounds r on r.RoundId = gr.RoundId
        join cfd.Gm_Grants g on g.GrantId = r.GrantId
        where gm.UserId = u.UserId
          and (p_DueDate is null or r.DueDate >= p_DueDate)
          and (nullif(p_GrantIds, '') is null or g.GrantId::text = any (string_to_array(p_GrantIds, ',')))
    ) rg on true
    where u.Reviewer
      and ((p_DueDate is null and nullif(p_GrantIds, '') is null) or rg.GrantId is not null)
      and (p_ReviewClaflin is null or u.ReviewClaflin = p_ReviewClaflin)
      and (p_ReviewGoodman is null or u.ReviewGoodman = p_ReviewGoodman)
      and (p_ReviewMartin is null or u.ReviewMartin = p_ReviewMartin)
      and (p_ReviewMaoPsda is null or u.ReviewMaoPsda = p_ReviewMaoPsda)
      and (p_ReviewMghMit is null or u.ReviewMghMit = p_ReviewMghMit)
      and (p_ReviewScholars is null or u.ReviewScholars = p_ReviewScholars)
      and (p_ReviewFmd is null or u.ReviewFmd = p_ReviewFmd)
      and (p_ReviewTosteson is null or u.ReviewTosteson = p_ReviewTosteson)
      and (p_ReviewCarreras is null or u.ReviewCarreras = p_ReviewCarreras)
      and (p_ReviewEllison is null or u.ReviewEllison = p_ReviewEllison)
      and (p_ReviewPew is null or u.ReviewPew = p_ReviewPew)
      and (p_ReviewSmith is null or u.ReviewSmith = p_ReviewSmith)
      and (p_ReviewDeliberative is null or u.ReviewDeliberative = p_ReviewDeliberative)
      and (p_ReviewSacAbstracts is null or u.ReviewSacAbstracts = p_ReviewSacAbstracts)
      and (p_ReviewPathways is null or u.ReviewPathways = p_ReviewPathways)
      and (p_ReviewHood is null or u.ReviewHood = p_ReviewHood)
      and (p_ReviewLandenberger is null or u.ReviewLandenberger = p_ReviewLandenberger)
      and (p_ReviewMallinckrodt is null or u.ReviewMallinckrodt = p_ReviewMallinckrodt)
      and (p_ReviewNih is null or u.ReviewNih = p_ReviewNih)
      and (nullif(p_AcademicRanks, '') is null or u.AcademicRank = any (string_to_array(p_AcademicRanks, ',')))
      and (nullif(p_Departments, '') is null or coalesce(dept.Name, u.DepartmentName) = any (string_to_array(p_Departments, ',')))
      and (nullif(p_ReviewerIds, '') is null or u.UserId::text = any (string_to_array(p_ReviewerIds, ',')))
    order by u.LastName, u.FirstName, u.UserId, rg.Name
$$;

-- One row per reviewer per round per group they sat in, with the number of applications assigned
-- to that group (only those of the listed principal investigators when p_PrincipleInvestigatorIds
-- is given; groups with none are left out) and the grant's stipend per application and IDC
-- percent. The grants can be narrowed by id and by the date their stipend request was sent to
-- research management; the reviewers by their sundry fund number.
create function calberel.ReviewersStipendRows_Search(
    p_GrantIds text, p_PrincipleInvestigatorIds text, p_StipendRequestMinDate timestamp,
    p_StipendRequestMaxDate timestamp, p_FundNumber text)
returns table (UserId integer, FirstName text, LastName text, Degrees text, DepartmentName text,
               SundryFundNumber text, RoundId integer, RoundNumber integer, GroupId integer,
               GroupNumber integer, ApplicationsAssigned integer, ReviewStipendAmount numeric,
               IdcPercent integer)
language sql stable as $$
    select u.UserId, u.FirstName, u.LastName, u.Degrees, coalesce(dept.Name, u.DepartmentName),
           u.SundryFundNumber, r.RoundId, r.Number, gr.GroupId, gr.Number, apps.Assigned,
           coalesce(g.ReviewStipendAmount, 0), coalesce(g.IdcPercent, 0)
    from cfd.Gm_GroupMembers gm
    join cfd.Gm_Groups gr on gr.GroupId = gm.GroupId
    join cfd.Gm_Rounds r on r.RoundId = gr.RoundId
    join cfd.Gm_Grants g on g.GrantId = r.GrantId
    join cfd.Gm_Users u on u.UserId = gm.UserId
    left join cfd.Gm_OrganizationalUnits dept on dept.OrganizationalUnitId = u.DepartmentId
    join lateral (
        select count(*)::integer as Assigned
        from cfd.Gm_RoundSubmissionGroups rsg
        join cfd.Gm_RoundSubmissions rs on rs.RoundSubmissionId = rsg.RoundSubmissionId
        join cfd.Gm_Submissions s on s.SubmissionId = rs.SubmissionId
        where rsg.GroupId = gr.GroupId
          and (nullif(p_PrincipleInvestigatorIds, '') is null
               or s.CreatedForUserId::text = any (string_to_array(p_PrincipleInvestigatorIds, ',')))
    ) apps on nullif(p_PrincipleInvestigatorIds, '') is null or apps.Assigned > 0
    where (nullif(p_GrantIds, '') is null or g.GrantId::text = any (string_to_array(p_GrantIds, ',')))
      and (p_StipendRequestMinDate is null or g.SentStipendRequestToRm >= p_StipendRequestMinDate)
      and (p_StipendRequestMaxDate is null or g.SentStipendRequestToRm <= p_StipendRequestMaxDate)
      and (p_FundNumber is null or u.SundryFundNumber = p_FundNumber)
    order by u.LastName, u.FirstName, u.UserId, g.Name, r.Number, gr.Number
$$;
