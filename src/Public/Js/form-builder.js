// The form builder (Forms/Build.aspx). The objects live in memory as the JSON the page's hidden
// field holds; each is shown through Forms/RenderObject.aspx and edited through the panel
// Forms/RenderSettings.aspx returns. New objects, fields, choices and columns get negative ids
// from the form's counter. Before a save button posts, the objects, the deleted objects and
// fields and the counter are written back into the hidden fields.
document.addEventListener('DOMContentLoaded', function () {
    var builder = document.getElementById('form-builder');
    if (!builder) return;
    var root = builder.getAttribute('data-web-root'), canvas = document.getElementById('builder-canvas'), panel = document.getElementById('builder-settings');
    var hidden = function (id) { return document.querySelector('input[id$="' + id + '"]'); };
    var objects = JSON.parse(hidden('hfFormObjectsJson').value || '[]'), deletedObjects = [], deletedFields = [];
    var counter = parseInt(hidden('hfLastFormScopeUniqueId').value, 10) || 0, selected = null;
    var byPosition = function (a, b) { return a.position - b.position; };

    objects.sort(byPosition);
    objects.forEach(function (o) {
        if (o.field && o.field.choices) o.field.choices.sort(byPosition);
        if (o.fields) o.fields.sort(byPosition);
    });

    function nextId() { return -(++counter); }
    function changed() { if (window.UnsavedChangesWarning) UnsavedChangesWarning.changed(); }

    // JSON as the server reads it: braces inside strings would upset its brace counting, and
    // <, > and & are escaped as well.
    function json(value) {
        return JSON.stringify(value).replace(/"(?:[^"\\]|\\.)*"/g, function (s) {
            return s.replace(/[{}<>&]/g, function (c) { return '\\u00' + c.charCodeAt(0).toString(16); });
        });
    }

    function post(page, obj, done) {
        var body = new FormData();
        body.append('formObject', json(obj));
        Gm.request('POST', root + '/Forms/' + page + '.aspx', body, function (xhr) {
            done(xhr.status === 200 ? xhr.responseText : '<p class="error">Could not show this object (' + xhr.status + ').</p>');
        });
    }

    // New objects: every property object present, single-field types with their field.
    function field(type, properties) {
        var id = nextId();
        return { id: id, fieldType: type, key: 'field' + (-id), name: 'field' + (-id), position: 0, properties: properties };
    }
    function newObject(type) {
        var id = nextId(), o = { id: id, objectType: type, name: type.replace('Object', '').toLowerCase() + (-id), position: 0 };
        var p = { labelText: 'Untitled', labelFormatting: { bold: false, italics: false, underline: false }, infoText: '', required: false, administratorOnly: false, forPartners: false, hideLabelOnPdf: false };
        switch (type) {
            case 'SingleLineTextObject': case 'EmailAddressObject':
                p.forRankSheet = false; o.field = field('TextBoxField', { width: 300, placeHolder: '' }); break;
            case 'DateObject':
                p.forRankSheet = false; o.field = field('DateField', { width: 150, placeHolder: 'MM/DD/YYYY' }); break;
            case 'ParagraphTextObject':
                p.forRankSheet = false; o.field = field('TextAreaField', { width: 500, height: 150 }); break;
            case 'DropDownObject':
                p.forRankSheet = false; o.field = field('DropDownField', { width: 300 });
                o.field.choices = [{ id: nextId(), text: 'Choice 1', position: 0, active: true }]; break;
            case 'FileUploadObject':
                p.fileFormats = 'pdf'; p.canSendSeparately = false; o.field = field('FileUploadField', { width: 400 }); break;
            case 'CheckboxesObject':
                p.layoutColumns = 1; o.fields = [field('CheckboxField', { labelText: 'Choice 1' })]; break;
            case 'TableObject':
                p.columns = [{ id: nextId(), title: 'Column 1' }, { id: nextId(), title: 'Column 2' }]; p.rows = 1;
                o.fields = [field('TextBoxField', { width: 300, placeHolder: '' }), field('TextBoxField', { width: 300, placeHolder: '' })]; break;
            case 'PredefinedTextObject':
                p = { bodyText: '<p>Text</p>', infoText: '', hideOnPdf: false }; break;
            case 'PdfAnchorObject':
                p = { labelText: 'Section' }; break;
            default:
                p = {};
        }
        o.properties = p;
        return o;
    }

    function renumber() {
        objects.forEach(function (o, i) {
            o.position = i;
            if (o.field && o.field.choices) o.field.choices.forEach(function (c, j) { c.position = j; });
            if (o.fields) o.fields.forEach(function (f, j) { f.position = j; });
        });
    }

    // The canvas: one item per object, with its preview and its move and delete buttons.
    function preview(o) {
        var item = itemOf(o), shown = o, seq;
        if (!item) return;
        seq = item.seq = (item.seq || 0) + 1;
        if (o.field && o.field.choices) {
            shown = JSON.parse(JSON.stringify(o));
            shown.field.choices = shown.field.choices.filter(function (c) { return c.active; });
        }
        post('RenderObject', shown, function (html) { if (item.seq === seq) item.querySelector('.builder-item-body').innerHTML = html; });
    }
    function addItem(o) {
        var item = document.createElement('div'), empty = canvas.querySelector('.builder-empty');
        if (empty) canvas.removeChild(empty);
        item.className = 'builder-item';
        item.builderObject = o;
        item.innerHTML = '<div class="builder-item-tools"><button type="button" data-move="-1" title="Move up">&uarr;</button>' +
            '<button type="button" data-move="1" title="Move down">&darr;</button><button type="button" data-delete="1" title="Delete">&times;</button></div>' +
            '<div class="builder-item-body"></div>';
        canvas.appendChild(item);
        preview(o);
    }
    function itemOf(o) {
        return Array.prototype.filter.call(canvas.children, function (i) { return i.builderObject === o; })[0];
    }

    function select(o) {
        selected = o;
        Array.prototype.forEach.call(canvas.children, function (i) { i.classList.toggle('selected', i.builderObject === o); });
        if (!o) { panel.innerHTML = '<p>Click an object to edit its settings.</p>'; return; }
        post('RenderSettings', o, function (html) {
            if (selected !== o) return;
            panel.innerHTML = html;
            Array.prototype.forEach.call(panel.querySelectorAll('.choices > div[data-field-id]'), function (row) {
                row.insertAdjacentHTML('beforeend', '<span class="move-up-button button-move-up" title="Move up"></span>');
            });
        });
    }

    function refresh(o) {
        preview(o);
        changed();
    }

    // Settings panel inputs, read back into the selected object by their ids.
    function readSettings(o) {
        var p = o.properties;
        function set(target, key, id, number) {
            var el = document.getElementById(id);
            if (!el || !target) return;
            var v = el.type === 'checkbox' ? el.checked : el.value;
            if (number) { v = parseInt(v, 10); if (isNaN(v) || v < 1) return; }
            target[key] = v;
        }
        set(o, 'name', 'field-name');
        set(p, 'labelText', 'field-label-text');
        set(p, 'infoText', 'field-info-text');
        set(p.labelFormatting, 'bold', 'field-label-bold');
        set(p.labelFormatting, 'italics', 'field-label-italics');
        set(p.labelFormatting, 'underline', 'field-label-underline');
        set(p, 'required', 'field-is-required');
        set(p, 'administratorOnly', 'field-is-administrator-only');
        set(p, 'forPartners', 'field-is-for-partners');
        set(p, 'forRankSheet', 'field-is-for-rank-sheet');
        set(p, 'hideLabelOnPdf', 'field-should-hide-label-on-pdf');
        set(p, 'canSendSeparately', 'field-can-send-separately');
        set(p, 'fileFormats', 'field-file-formats');
        set(p, 'hideOnPdf', 'field-should-hide-on-pdf');
        set(p, 'bodyText', 'predefined-body-text');
        set(p, 'layoutColumns', 'field-layout-columns', true);
        if (o.field) {
            set(o.field.properties, 'width', 'field-width', true);
            set(o.field.properties, 'height', 'field-height', true);
            set(o.field.properties, 'placeHolder', 'field-placeholder');
        }
        if (o.objectType === 'TableObject') {
            var rows = parseInt((document.getElementById('table-rows') || {}).value, 10);
            if (rows >= 1 && rows !== p.rows) resizeTable(o, rows, p.columns.length, -1, -1);
        }
    }

    // The rows of a drop-down (its active choices), a checkbox group (its fields) or a table (its
    // columns), as the settings panel lists them.
    function rowsOf(o) {
        if (o.objectType === 'DropDownObject') return o.field.choices.filter(function (c) { return c.active; });
        if (o.objectType === 'CheckboxesObject') return o.fields;
        if (o.objectType === 'TableObject') return o.properties.columns;
        return [];
    }
    function rowText(o, row, text) {
        if (o.objectType === 'DropDownObject') row.text = text;
        else if (o.objectType === 'CheckboxesObject') row.properties.labelText = text;
        else row.title = text;
    }
    function deleteField(f) {
        if (f.id > 0) deletedFields.push({ id: f.id, fieldType: f.fieldType });
    }

    // A table holds rows x columns text boxes, row by row. Adds or removes rows at the end and
    // inserts (addAt) or removes (removeAt) one column.
    function resizeTable(o, rows, columns, addAt, removeAt) {
        var old = o.fields.length / o.properties.rows, cells = [], r, c, result = [];
        for (r = 0; r < o.properties.rows; r++) cells.push(o.fields.slice(r * old, (r + 1) * old));
        while (cells.length > rows) cells.pop().forEach(deleteField);
        cells.forEach(function (row) {
            if (removeAt >= 0) deleteField(row.splice(removeAt, 1)[0]);
            if (addAt >= 0) row.splice(addAt, 0, field('TextBoxField', { width: 300, placeHolder: '' }));
        });
        while (cells.length < rows) {
            for (r = [], c = 0; c < columns; c++) r.push(field('TextBoxField', { width: 300, placeHolder: '' }));
            cells.push(r);
        }
        cells.forEach(function (row) { result = result.concat(row); });
        o.fields = result;
        o.properties.rows = rows;
    }

    function addRow(o, after) {
        var list = rowsOf(o), at = after ? list.indexOf(after) + 1 : list.length;
        if (o.objectType === 'DropDownObject') {
            var choices = o.field.choices, c = { id: nextId(), text: '', position: 0, active: true };
            choices.splice(after ? choices.indexOf(after) + 1 : choices.length, 0, c);
        } else if (o.objectType === 'CheckboxesObject') {
            o.fields.splice(at, 0, field('CheckboxField', { labelText: '' }));
        } else {
            o.properties.columns.splice(at, 0, { id: nextId(), title: '' });
            resizeTable(o, o.properties.rows, list.length, at, -1);
        }
    }
    function removeRow(o, row) {
        var list = rowsOf(o);
        if (o.objectType === 'DropDownObject') {
            // Stored choices are kept but made inactive; the server never deletes a choice.
            if (row.id > 0) row.active = false;
            else o.field.choices.splice(o.field.choices.indexOf(row), 1);
        } else if (o.objectType === 'CheckboxesObject') {
            o.fields.splice(list.indexOf(row), 1);
            deleteField(row);
        } else if (list.length > 1) {
            var at = list.indexOf(row);
            list.splice(at, 1);
            resizeTable(o, o.properties.rows, list.length, -1, at);
        }
    }
    function moveRowUp(o, row) {
        var all = o.objectType === 'DropDownObject' ? o.field.choices : rowsOf(o), at = all.indexOf(row), to = at - 1;
        // A choice moves up past inactive choices, to just above the previous active one.
        if (o.objectType === 'DropDownObject') while (to > 0 && !all[to].active) to--;
        if (to < 0) return;
        if (o.objectType === 'TableObject') {
            var n = all.length;
            all.splice(to, 0, all.splice(at, 1)[0]);
            for (var r = 0; r < o.properties.rows; r++) o.fields.splice(r * n + to, 0, o.fields.splice(r * n + at, 1)[0]);
        } else all.splice(to, 0, all.splice(at, 1)[0]);
    }

    panel.addEventListener('input', function (e) { if (selected) onPanelEdit(e); });
    panel.addEventListener('change', function (e) { if (selected) onPanelEdit(e); });
    function onPanelEdit(e) {
        var row = e.target.closest('[data-field-id]');
        if (row) {
            var id = parseInt(row.getAttribute('data-field-id'), 10);
            var item = rowsOf(selected).filter(function (x) { return x.id === id; })[0];
            if (item) rowText(selected, item, e.target.value);
        } else {
            readSettings(selected);
        }
        refresh(selected);
    }
    panel.addEventListener('click', function (e) {
        var t = e.target, o = selected;
        if (!o || !t.matches('.add-choice-button, .add-column-button, .remove-choice-button, .remove-column-button, .move-up-button')) return;
        e.preventDefault();
        var rowEl = t.closest('[data-field-id]'), id = rowEl ? parseInt(rowEl.getAttribute('data-field-id'), 10) : null;
        var row = rowsOf(o).filter(function (x) { return x.id === id; })[0];
        if (t.matches('.add-choice-button, .add-column-button')) addRow(o, row);
        else if (t.matches('.move-up-button')) moveRowUp(o, row);
        else removeRow(o, row);
        select(o);
        refresh(o);
    });

    canvas.addEventListener('click', function (e) {
        var item = e.target.closest('.builder-item');
        if (!item) return;
        var o = item.builderObject, at = objects.indexOf(o), button = e.target.closest('button');
        if (button && button.hasAttribute('data-move')) {
            var to = at + parseInt(button.getAttribute('data-move'), 10);
            if (to < 0 || to >= objects.length) return;
            objects.splice(to, 0, objects.splice(at, 1)[0]);
            if (to > at) canvas.insertBefore(itemOf(objects[to - 1]), item);
            else canvas.insertBefore(item, itemOf(objects[to + 1]));
            changed();
        } else if (button && button.hasAttribute('data-delete')) {
            if (!confirm('Delete this object? Answers already given to it are deleted when the form is saved.')) return;
            objects.splice(at, 1);
            if (o.id > 0) deletedObjects.push({ id: o.id, objectType: o.objectType });
            if (selected === o) select(null);
            canvas.removeChild(item);
            changed();
        } else if (selected !== o) {
            select(o);
        }
    });

    builder.querySelector('.builder-toolbox').addEventListener('click', function (e) {
        var type = e.target.getAttribute('data-add');
        if (!type) return;
        var o = newObject(type);
        objects.push(o);
        addItem(o);
        select(o);
        changed();
    });

    // Before any save button posts.
    builder.closest('form').addEventListener('submit', function () {
        if (selected) readSettings(selected);
        renumber();
        hidden('hfFormObjectsJson').value = json(objects);
        hidden('hfDeletedFormObjectsJson').value = json(deletedObjects);
        hidden('hfDeletedFormFieldsJson').value = json(deletedFields);
        hidden('hfLastFormScopeUniqueId').value = counter;
    });

    objects.forEach(addItem);
    if (!objects.length) canvas.innerHTML = '<p class="builder-empty">The form is empty. Add an object with the buttons above.</p>';
});
