// Reviewer queue (Applications/ReviewerQueue.aspx): rounds expand and collapse (the expanded
// round ids are kept as a JSON array in the hidden field hfExpandedRounds), tables sort by the
// clicked column, the Submit buttons show their data-error / data-warning, and the rank and
// bulk rank links open their forms in the shared dialog (site.js).
document.addEventListener('DOMContentLoaded', function () {
    var hidden = document.querySelector('input[type=hidden][id$="hfExpandedRounds"]');

    function saveExpanded() {
        var ids = [];
        Array.prototype.forEach.call(document.querySelectorAll('.queue-round'), function (round) {
            if (!round.classList.contains('collapsed')) ids.push(parseInt(round.getAttribute('data-id'), 10));
        });
        if (hidden) hidden.value = JSON.stringify(ids);
    }

    function sortValue(cell) {
        var value = cell.hasAttribute('data-sort') ? cell.getAttribute('data-sort') : cell.textContent.trim();
        if (cell.classList.contains('rank-cell')) return value === '' ? 100000 : parseFloat(value);
        return value !== '' && !isNaN(value) ? parseFloat(value) : value.toLowerCase();
    }

    function sortTable(th) {
        var table = th.closest('table'), body = table.tBodies[0];
        var index = Array.prototype.indexOf.call(th.parentNode.children, th);
        var up = !th.classList.contains('sorted-up');
        Array.prototype.forEach.call(th.parentNode.children, function (h) { h.classList.remove('sorted-up', 'sorted-down'); });
        th.classList.add(up ? 'sorted-up' : 'sorted-down');
        var rows = Array.prototype.slice.call(body.rows);
        rows.sort(function (a, b) {
            var x = sortValue(a.cells[index]), y = sortValue(b.cells[index]);
            if (typeof x !== typeof y) { x = String(x); y = String(y); }
            return (x < y ? -1 : x > y ? 1 : 0) * (up ? 1 : -1);
        });
        rows.forEach(function (row) { body.appendChild(row); });
    }

    function openBulkRank(url, title) {
        Gm.openDialog(url, title, function saved(res) {
            var answer = JSON.parse(res.responseText);
            if (answer.status === 'error') {
                // The form comes back with its message: show it again in the dialog.
                Gm.openDialog(URL.createObjectURL(new Blob([answer.html], { type: 'text/html' })), title, saved);
            } else {
                window.location.reload();
            }
        });
    }

    document.addEventListener('click', function (e) {
        var target = e.target;
        var toggle = target.closest('.round-toggle');
        if (toggle) {
            toggle.closest('.queue-round').classList.toggle('collapsed');
            saveExpanded();
            return;
        }
        var th = target.closest('table.sortable thead th');
        if (th && th.querySelector('.sort')) {
            sortTable(th);
            return;
        }
        var link = target.closest('a');
        if (link && link.closest('.rank-cell') && link.getAttribute('href')) {
            e.preventDefault();
            var round = link.closest('.queue-round');
            Gm.openDialog(link.getAttribute('href'), round && round.getAttribute('data-rank-based-review') === 'false' ? 'Score' : 'Rank');
            return;
        }
        if (link && link.classList.contains('bulk-rank-link')) {
            e.preventDefault();
            openBulkRank(link.getAttribute('href'), link.textContent);
            return;
        }
        var submit = target.closest('input.queue-submit');
        if (submit) {
            if (submit.hasAttribute('data-error')) {
                alert(submit.getAttribute('data-error'));
                e.preventDefault();
            } else if (submit.hasAttribute('data-warning') && !confirm(submit.getAttribute('data-warning'))) {
                e.preventDefault();
            }
        }
    });
});
