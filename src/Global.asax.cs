/*
 * Sets up the web application once at start-up, then opens and closes a database session around
 * every request. Application_Start registers the routes, replaces the view engines, builds the
 * AutoMapper configuration and swaps the browser capabilities provider. Application_BeginRequest
 * opens a session in the request items. Application_EndRequest rolls back any transaction still
 * open on that session, then disposes of it.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using AutoMapper;
using NHibernate;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using ZalmeTra.App.ViewModels;

namespace ZalmeTra.App
{
    /// <summary>
    /// Starts the site: routes, the view engine, the AutoMapper maps the models' Clone methods use,
    /// and one NHibernate session per request in HttpContext.Items["NHibernateSession"].
    /// </summary>
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            RegisterRoutes(RouteTable.Routes);

            // After Clear, GmViewEngine is the only view engine MVC uses.
            ViewEngines.Engines.Clear();
            ViewEngines.Engines.Add(new GmViewEngine());

            // Builds the static AutoMapper configuration once for the application, from
            // ConfigureMaps.
            Mapper.Initialize(ConfigureMaps);

            // Replaces the provider that builds Request.Browser, which Application_BeginRequest
            // reads on each request.
            System.Web.Configuration.HttpCapabilitiesBase.BrowserCapabilitiesProvider = new TextBoxAdapter.Provider();
        }

        public static void RegisterRoutes(RouteCollection routes)
        {
            // Requests for .axd resource handlers bypass routing.
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            // Paths such as mvc/Comments/New go to that controller's action; the action defaults
            // to Index and the id is optional.
            routes.MapRoute("Mvc", "mvc/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional });
            // Matches any single path segment with no dot and hands it to Default.aspx. For
            // example, "/somegrant" matches, but "/View.aspx" does not. Routes are tried in the
            // order they are added, so the mvc route is checked first.
            routes.Add("GrantFragment", new Route("{fragment}", new RouteValueDictionary(),
                new RouteValueDictionary { { "fragment", @"[^\.]+" } },
                new CustomRouteHandler("~/Default.aspx")));
        }

        /// <summary>
        /// A clone is a new entity: it never carries the source's id, answers or child
        /// collections, nor a grant's friendly address, which only one grant may have; each Clone
        /// method copies the children it needs itself.
        /// </summary>
        public static void ConfigureMaps(IMapperConfigurationExpression cfg)
        {
            // A plain map into the user view model, with no members ignored.
            cfg.CreateMap<User, UserVm>();
            // A cloned user gets no password and no principal or delegate lists.
            cfg.CreateMap<User, User>()
                .ForMember(d => d.Password, o => o.Ignore())
                .ForMember(d => d.Principals, o => o.Ignore())
                .ForMember(d => d.Delegates, o => o.Ignore());
            cfg.CreateMap<Grant, Grant>()
                .ForMember(d => d.Id, o => o.Ignore())
                .ForMember(d => d.FriendlyUrl, o => o.Ignore())
                .ForMember(d => d.Forms, o => o.Ignore())
                .ForMember(d => d.Rounds, o => o.Ignore());
            cfg.CreateMap<Form, Form>()
                .ForMember(d => d.Id, o => o.Ignore())
                .ForMember(d => d.Objects, o => o.Ignore())
                .ForMember(d => d.Submissions, o => o.Ignore());

            // Each single-field object gets a clone of its source's field in AfterMap, so the copy
            // does not share the same field entity with the original.
            cfg.CreateMap<SingleLineTextObject, SingleLineTextObject>()
                .ForMember(d => d.Id, o => o.Ignore())
                .ForMember(d => d.Field, o => o.Ignore())
                .AfterMap((s, d) => d.Field = (TextBoxField)s.Field.Clone());
            cfg.CreateMap<EmailAddressObject, EmailAddressObject>()
                .ForMember(d => d.Id, o => o.Ignore())
                .ForMember(d => d.Field, o => o.Ignore())
                .AfterMap((s, d) => d.Field = (TextBoxField)s.Field.Clone());
            cfg.CreateMap<ParagraphTextObject, ParagraphTextObject>()
                .ForMember(d => d.Id, o => o.Ignore())
                .ForMember(d => d.Field, o => o.Ignore())
                .AfterMap((s, d) => d.Field = (TextAreaField)s.Field.Clone());
            cfg.CreateMap<DateObject, DateObject>()
                .ForMember(d => d.Id, o => o.Ignore())
                .ForMember(d => d.Field, o => o.Ignore())
                .AfterMap((s, d) => d.Field = (DateField)s.Field.Clone());
            cfg.CreateMap<FileUploadObject, FileUploadObject>()
                .ForMember(d => d.Id, o => o.Ignore())
                .ForMember(d => d.Field, o => o.Ignore())
                .AfterMap((s, d) => d.Field = (FileUploadField)s.Field.Clone());
            cfg.CreateMap<DropDownObject, DropDownObject>()
                .ForMember(d => d.Id, o => o.Ignore())
                .ForMember(d => d.Field, o => o.Ignore())
                .AfterMap((s, d) => d.Field = (DropDownField)s.Field.Clone());
            // No AfterMap here: these objects' Fields lists are not touched by the map at all.
            cfg.CreateMap<CheckboxesObject, CheckboxesObject>()
                .ForMember(d => d.Id, o => o.Ignore())
                .ForMember(d => d.Fields, o => o.Ignore());
            cfg.CreateMap<TableObject, TableObject>()
                .ForMember(d => d.Id, o => o.Ignore())
                .ForMember(d => d.Fields, o => o.Ignore());
            // These objects have no fields, so dropping the id is all their maps do.
            cfg.CreateMap<PredefinedTextObject, PredefinedTextObject>().ForMember(d => d.Id, o => o.Ignore());
            cfg.CreateMap<SeparatorObject, SeparatorObject>().ForMember(d => d.Id, o => o.Ignore());
            cfg.CreateMap<LineBreakObject, LineBreakObject>().ForMember(d => d.Id, o => o.Ignore());
            cfg.CreateMap<PageBreakObject, PageBreakObject>().ForMember(d => d.Id, o => o.Ignore());
            cfg.CreateMap<PdfAnchorObject, PdfAnchorObject>().ForMember(d => d.Id, o => o.Ignore());

            cfg.CreateMap<TextBoxField, TextBoxField>()
                .ForMember(d => d.Id, o => o.Ignore())
                .ForMember(d => d.Values, o => o.Ignore());
            cfg.CreateMap<TextAreaField, TextAreaField>()
                .ForMember(d => d.Id, o => o.Ignore())
                .ForMember(d => d.Values, o => o.Ignore());
            cfg.CreateMap<DateField, DateField>()
                .ForMember(d => d.Id, o => o.Ignore())
                .ForMember(d => d.Values, o => o.Ignore());
            cfg.CreateMap<FileUploadField, FileUploadField>()
                .ForMember(d => d.Id, o => o.Ignore())
                .ForMember(d => d.Values, o => o.Ignore());
            cfg.CreateMap<CheckboxField, CheckboxField>()
                .ForMember(d => d.Id, o => o.Ignore())
                .ForMember(d => d.Values, o => o.Ignore());
            // A cloned drop-down field also starts with no choices; Choice has its own map below
            // that drops only the id.
            cfg.CreateMap<DropDownField, DropDownField>()
                .ForMember(d => d.Id, o => o.Ignore())
                .ForMember(d => d.Values, o => o.Ignore())
                .ForMember(d => d.Choices, o => o.Ignore());
            cfg.CreateMap<Choice, Choice>().ForMember(d => d.Id, o => o.Ignore());
        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {
            // Every request gets its own session under this key, whether or not the page uses it.
            HttpContext.Current.Items["NHibernateSession"] = SessionFactory.Instance.OpenSession();
            // Mono looks a control's adapter up only once the request's browser has been read.
            var browser = Request.Browser;
        }

        protected void Application_EndRequest(object sender, EventArgs e)
        {
            var session = HttpContext.Current.Items["NHibernateSession"] as ISession;
            // If BeginRequest did not store a session, there is nothing to close.
            if (session == null) return;
            // A transaction still open at this point was never committed, for example after an
            // exception before Commit, or a read that disposed of it without commit. It is rolled
            // back before the session is disposed.
            if (session.Transaction != null && session.Transaction.IsActive)
                session.Transaction.Rollback();
            session.Dispose();
        }
    }
}
