// Shared page behaviour: the dialog pattern used with the mvc/ controllers. A link with
// class "dialog-link" loads its href (an HTML fragment with a form) into a modal dialog; the
// form is posted back to its action by XMLHttpRequest, and on success the page reloads.
var Gm = (function () {
    function closeDialog() {
        var overlay = document.querySelector('.dialog-overlay'), dialog = document.querySelector('.dialog');
        if (overlay) overlay.parentNode.removeChild(overlay);
        if (dialog) dialog.parentNode.removeChild(dialog);
    }

    function request(method, url, body, done) {
        var xhr = new XMLHttpRequest();
        xhr.open(method, url);
        xhr.setRequestHeader('X-Requested-With', 'XMLHttpRequest');
        xhr.onload = function () { done(xhr); };
        xhr.send(body || null);
    }

    function openDialog(url, title, onSaved) {
        request('GET', url, null, function (xhr) {
            closeDialog();
            var overlay = document.createElement('div'), dialog = document.createElement('div');
            overlay.className = 'dialog-overlay';
            dialog.className = 'dialog';
            dialog.innerHTML = (title ? '<h3>' + title + '</h3>' : '') + xhr.responseText +
                '<p class="dialog-error error"></p><p><button type="button" class="dialog-close">Close</button></p>';
            document.body.appendChild(overlay);
            document.body.appendChild(dialog);
            dialog.querySelector('.dialog-close').onclick = closeDialog;
            var form = dialog.querySelector('form');
            if (!form) return;
            form.onsubmit = function (e) {
                e.preventDefault();
                request('POST', form.getAttribute('action') || url, new FormData(form), function (res) {
                    if (res.status >= 200 && res.status < 300) {
                        closeDialog();
                        if (onSaved) onSaved(res); else window.location.reload();
                    } else {
                        dialog.querySelector('.dialog-error').textContent = 'Could not save (' + res.status + ').';
                    }
                });
            };
        });
    }

    document.addEventListener('click', function (e) {
        var link = e.target.closest ? e.target.closest('a.dialog-link') : null;
        if (!link) return;
        e.preventDefault();
        openDialog(link.getAttribute('href'), link.getAttribute('data-title') || link.textContent);
    });

    return { openDialog: openDialog, closeDialog: closeDialog, request: request };
})();
