// Applications pages (View, List): the award date boxes, the status, unlock and history dialogs
// (Gm.openDialog in site.js), bulk status, and the Delete/Restore calls with their verb. The form's
// own boxes (dates, paragraph text, uploads with the reference panel and DeleteAttachment) are
// run by the form-object partials' scripts.
(function () {
    var emailedStatuses = ['Accepted', 'PendingApplicantUpdate', 'NotEligible'];

    function all(selector) { return Array.prototype.slice.call(document.querySelectorAll(selector)); }

    // The award dates on View get the browser's date picker, as the form's date boxes do
    // (DateView): the box is posted as yyyy-MM-dd, which the server parses.
    function initDate(input) {
        var m = /^(\d{2})\/(\d{2})\/(\d{4})$/.exec(input.value);
        input.type = 'date';
        if (m && input.type === 'date') input.value = m[3] + '-' + m[1] + '-' + m[2];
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
        all('input.date-input').forEach(initDate);
        var selectAll = document.querySelector('.select-all');
        if (selectAll) selectAll.addEventListener('change', function () {
            all('input.submission-selection').forEach(function (c) { c.checked = selectAll.checked; });
        });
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
