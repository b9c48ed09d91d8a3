// Users pages. The delegation panel (Controls/DelegationPanel.ascx) keeps its users as a JSON
// list in a hidden field, which the server reads back on save: this script shows that list,
// adds a user found by login through mvc/Delegations/Principal or Delegate, and removes one.
(function () {
    function text(s) {
        var span = document.createElement('span');
        span.textContent = s || '';
        return span.innerHTML;
    }

    function setUp(list) {
        var field = document.getElementById(list.getAttribute('data-users'));
        var login = document.getElementById(list.getAttribute('data-login'));
        var panel = list.parentNode;
        var error = panel.querySelector('.delegation-error');
        var readOnly = list.getAttribute('data-read-only') === 'true';
        var users = JSON.parse(field.value || '[]');

        function save() {
            field.value = JSON.stringify(users);
            render();
        }

        function render() {
            list.innerHTML = '';
            users.forEach(function (u, i) {
                var item = document.createElement('li');
                item.innerHTML = text(u.lastName + ', ' + u.firstName + ' (' + u.login + ')') +
                    (readOnly ? '' : ' <a href="#" class="delegation-remove">Remove</a>');
                if (!readOnly) item.querySelector('a').onclick = function (e) {
                    e.preventDefault();
                    users.splice(i, 1);
                    save();
                };
                list.appendChild(item);
            });
            if (users.length === 0) list.innerHTML = '<li class="empty">None</li>';
        }

        function add() {
            error.textContent = '';
            if (!login.value) return;
            var url = list.getAttribute('data-url') + '?login=' + encodeURIComponent(login.value) +
                '&subjectUserId=' + encodeURIComponent(list.getAttribute('data-subject-user-id'));
            Gm.request('GET', url, null, function (xhr) {
                var res;
                try { res = JSON.parse(xhr.responseText); } catch (e) { res = { message: 'Could not look up the login (' + xhr.status + ').' }; }
                if (res.status !== 'ok') { error.textContent = res.message; return; }
                if (!users.some(function (u) { return String(u.id) === String(res.data.id); })) users.push(res.data);
                login.value = '';
                save();
            });
        }

        if (login) {
            panel.querySelector('.delegation-add').onclick = add;
            login.onkeydown = function (e) {
                if (e.key === 'Enter') { e.preventDefault(); add(); }
            };
        }
        render();
    }

    document.addEventListener('DOMContentLoaded', function () {
        Array.prototype.forEach.call(document.querySelectorAll('ul.delegation-list'), setUp);
    });
})();
