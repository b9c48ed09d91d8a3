// Rounds/List.aspx: the round, group and round-submission links (class "round-dialog") open their
// mvc/ fragment in the shared dialog (Gm.openDialog), titled with the round and group number.
// After a save the page is loaded again by GET, so a postback shown before is never posted twice.
document.addEventListener('click', function (e) {
    var link = e.target.closest ? e.target.closest('a.round-dialog') : null;
    if (!link) return;
    e.preventDefault();
    var title = 'Round ' + link.getAttribute('data-round-number');
    if (link.getAttribute('data-group-number')) title += ', Group ' + link.getAttribute('data-group-number');
    Gm.openDialog(link.getAttribute('href'), title + ': ' + (link.getAttribute('title') || link.textContent), function () {
        window.location.href = window.location.pathname + window.location.search;
    });
});
