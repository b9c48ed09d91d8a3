<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="UnsavedChangesWarning.ascx.cs" Inherits="ZalmeTra.App.Controls.UnsavedChangesWarning" %>
<script>
    // Warns before leaving the page with unsaved edits. Any typing or change in the page counts;
    // page scripts that change data themselves call UnsavedChangesWarning.changed(). Submitting
    // the form (a save button) clears the flag.
    var UnsavedChangesWarning = (function () {
        var dirty = false;
        function changed() { dirty = true; }
        document.addEventListener('input', changed);
        document.addEventListener('change', changed);
        document.addEventListener('submit', function () { dirty = false; });
        window.addEventListener('beforeunload', function (e) {
            if (!dirty) return;
            e.preventDefault();
            e.returnValue = 'You have unsaved changes.';
            return e.returnValue;
        });
        return { changed: changed, saved: function () { dirty = false; } };
    })();
</script>
