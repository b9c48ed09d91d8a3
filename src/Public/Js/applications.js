// Applications pages (Edit, View, List): date boxes, paragraph text, file uploads and the
// reference panel, the status and history dialogs (Gm.openDialog in site.js), and the
// Delete/Restore/DeleteAttachment calls with their verbs.
(function () {
    var emailedStatuses = ['Accepted', 'PendingApplicantUpdate', 'NotEligible'];

    function all(selector) { return Array.prototype.slice.call(document.querySelectorAll(selector)); }
    function pad(n) { return (n.length < 2 ? '0' : '') + n; }

    // Dates: a native date picker, while the server reads and writes MM/dd/yyyy.
    function initDate(input) {
        var m = /^(\d{1,2})\/(\d{1,2})\/(\d{4})$/.exec(input.value);
        input.type = 'date';
        if (input.type !== 'date') { input.placeholder = 'MM/DD/YYYY'; return; }
        if (m) input.value = m[3] + '-' + pad(m[1]) + '-' + pad(m[2]);
        input.setAttribute('data-date', 'true');
    }
    function datesBack() {
        all('input[data-date]').forEach(function (input) {
            var m = /^(\d{4})-(\d{2})-(\d{2})$/.exec(input.value);
            input.type = 'text';
            if (m) input.value = m[2] + '/' + m[3] + '/' + m[1];
        });
    }

    // Paragraph text is posted URL-encoded (the server decodes it); after a postback the box
    // holds the encoded text again, so it is decoded for the person.
    function initParagraph(textarea, postback) {
        if (!postback) return;
        try { textarea.value = decodeURIComponent(textarea.value); } catch (e) { }
    }

    function initUpload(box) {
        var check = box.querySelector('label.send-separately input[type=checkbox]');
        var panel = check ? box.querySelector('label.send-separately + div') : null;
        if (check && panel) {
            var show = function () { panel.style.display = check.checked ? 'block' : 'none'; };
            check.addEventListener('change', show);
            show();
        }
        var remove = box.querySelector('a.icon-remove-sign');
        if (remove) remove.addEventListener('click', function (e) {
            e.preventDefault();
            if (!confirm('Remove this file from the application?')) return;
            Gm.request('DELETE', remove.href, null, function (xhr) {
                if (xhr.status !== 200) { alert('The file could not be removed (' + xhr.status + ').'); return; }
                var link = box.querySelector('a.download-link'), hidden = box.querySelector('input[type=hidden][id*=FileNameField]');
                if (link) link.parentNode.removeChild(link);
                remove.parentNode.removeChild(remove);
                if (hidden) hidden.value = '';
            });
        });
    }

    // Delete and Restore answer {status, message}; an error is shown, success reloads.
    function postAction(link, question) {
        if (question && !confirm(question)) return;
        Gm.request('POST', link.href, null, function (xhr) {
            var answer = {};
            try { answer = JSON.parse(xhr.responseText); } catch (e) { }
            if (xhr.status !== 200 || answer.status === 'error') alert(answer.message || 'Could not be done (' + xhr.status + ').');
            else window.location.reload();
        });
    }

    document.addEventListener('DOMContentLoaded', function () {
        var form = document.querySelector('.application-form');
        var postback = form && form.getAttribute('data-postback') === 'true';
        all('.date-box input[type=text], input.date-input').forEach(initDate);
        all('.paragraphtext-box textarea').forEach(function (t) { initParagraph(t, postback); });
        all('.fileupload-box').forEach(initUpload);

        var selectAll = document.querySelector('.select-all');
        if (selectAll) selectAll.addEventListener('change', function () {
            all('input.submission-selection').forEach(function (c) { c.checked = selectAll.checked; });
        });
    });

    document.addEventListener('submit', function (e) {
        if (e.target.closest && e.target.closest('.dialog')) return;
        datesBack();
        all('.paragraphtext-box textarea').forEach(function (t) { t.value = encodeURIComponent(t.value); });
    });

    document.addEventListener('click', function (e) {
        var t = e.target;
        var link = t.closest ? t.closest('a') : null;
        if (link && link.classList.contains('delete-link')) { e.preventDefault(); postAction(link, 'Delete this application?'); }
        else if (link && link.classList.contains('restore-link')) { e.preventDefault(); postAction(link, null); }
        else if (link && link.classList.contains('unlock-link')) {
            e.preventDefault();
            Gm.openDialog(link.href + '&status=PendingApplicantUpdate', 'Unlock Application');
        }
        else if (link && link.parentNode.classList.contains('history-column')) {
            e.preventDefault();
            Gm.openDialog(link.href, 'Application History');
        }
        else if (t.classList.contains('toggle')) t.parentNode.classList.toggle('collapsed');
        else if (t.classList.contains('save-selected-status')) {
            var ids = all('input.submission-selection').filter(function (c) { return c.checked; }).map(function (c) { return c.value; });
            var status = t.parentNode.querySelector('select').value;
            if (!ids.length || !status) { e.preventDefault(); alert('Select one or more applications and a status.'); return; }
            t.parentNode.querySelector('input[type=hidden]').value = ids.join(',');
        }
        else if (t.classList.contains('save-status')) {
            var chosen = document.querySelector('.review-status-list').value;
            if (!chosen) { e.preventDefault(); alert('Choose a status.'); return; }
            if (emailedStatuses.indexOf(chosen) >= 0) {
                e.preventDefault();
                Gm.openDialog(document.querySelector('.change-status-link').href + '&status=' + chosen, 'Change Status');
            }
        }
    });
})();
