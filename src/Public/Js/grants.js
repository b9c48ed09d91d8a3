// Grants pages. List: a grant's panel expands when its name is clicked (the open panels are kept in
// hfExpandedGrants as a JSON array of ids) and previewCall(id) opens the public call. Edit: each
// section opens and closes from its title, its state kept in its hidden field and stored at once
// through mvc/DisplaySettings/Store; an e-mail template is previewed on a sample applicant in the
// mvc/EmailTemplates/New dialog. Needs site.js (Gm).
(function () {
    var script = document.currentScript;
    var root = (script && script.getAttribute('data-root')) || '';

    function field(scope, selector) {
        return scope.querySelector(selector);
    }

    window.previewCall = function (id) {
        if (window.event) window.event.preventDefault();
        window.open(root + '/Default.aspx?grantId=' + id + '&preview=true', 'previewCall');
    };

    function keepExpandedGrants() {
        var panels = document.querySelectorAll('.grant.expanded'), ids = [];
        for (var i = 0; i < panels.length; i++) ids.push(parseInt(panels[i].getAttribute('data-id'), 10));
        field(document, 'input[id$="hfExpandedGrants"]').value = JSON.stringify(ids);
    }

    function showSection(section) {
        var state = field(section, 'input[type="hidden"]').value;
        section.className = state === 'collapsed' ? 'expander collapsed' : 'expander';
    }

    function toggleSection(section) {
        var state = field(section, 'input[type="hidden"]');
        state.value = state.value === 'collapsed' ? 'expanded' : 'collapsed';
        showSection(section);
        var grantId = field(document, 'input[id$="_hfGrantId"]').value;
        if (!grantId) return;
        var body = new FormData();
        body.append('Key', section.getAttribute('data-key'));
        body.append('Value', state.value);
        body.append('GrantId', grantId);
        Gm.request('POST', root + '/mvc/DisplaySettings/Store', body, function () { });
    }

    function showPreview(subject, body) {
        var overlay = document.createElement('div'), dialog = document.createElement('div');
        overlay.className = 'dialog-overlay';
        dialog.className = 'dialog';
        dialog.innerHTML = '<h3>E-mail preview</h3><p><b>Subject:</b> <span class="preview-subject"></span></p>' +
            '<div class="preview-body"></div><p><button type="button" class="dialog-close">Close</button></p>';
        dialog.querySelector('.preview-subject').textContent = subject;
        dialog.querySelector('.preview-body').innerHTML = body;
        document.body.appendChild(overlay);
        document.body.appendChild(dialog);
        dialog.querySelector('.dialog-close').onclick = Gm.closeDialog;
    }

    // The template whose preview dialog is open: its subject box and body box on the grant page.
    var template = null;

    function previewTemplate(link) {
        var section = link.closest('.expander-body');
        template = { subject: field(section, 'input[id$="EmailSubject"]'), body: field(section, 'textarea[id$="EmailTemplate"]') };
        var url = link.getAttribute('href') +
            '?grantName=' + encodeURIComponent(field(document, 'input[id$="_tbName"]').value) +
            '&grantSponsorName=' + encodeURIComponent(field(document, 'input[id$="_tbSponsorName"]').value);
        Gm.openDialog(url, 'Preview e-mail template', function (res) {
            var rendered = JSON.parse(res.responseText);
            showPreview(rendered.Subject, rendered.Body);
        });
    }

    document.addEventListener('click', function (e) {
        if (!e.target.closest) return;
        var name = e.target.closest('.grant > .name');
        if (name) {
            name.parentNode.classList.toggle('expanded');
            keepExpandedGrants();
        }
        var title = e.target.closest('.expander-title');
        if (title) toggleSection(title.parentNode);
        var link = e.target.closest('a.template-preview');
        if (link) {
            e.preventDefault();
            previewTemplate(link);
        }
    });

    // Runs before the dialog's own submit handler: the template goes along with the sample applicant.
    document.addEventListener('submit', function (e) {
        var form = e.target;
        if (!template || !form.elements.SubjectMarkup) return;
        form.elements.SubjectMarkup.value = template.subject.value;
        form.elements.BodyMarkup.value = template.body.value;
    }, true);

    document.addEventListener('DOMContentLoaded', function () {
        var sections = document.querySelectorAll('.expander');
        for (var i = 0; i < sections.length; i++) showSection(sections[i]);
        var preview = field(document, 'a.preview-call-link');
        if (preview) window.open(preview.href, 'previewCall');
    });
})();
