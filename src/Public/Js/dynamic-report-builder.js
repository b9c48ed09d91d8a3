// The report builder of Reports/Dynamic/Edit.aspx. The page's hidden fields hold the field
// configuration and the report as JSON; the builder shows the report's columns and filters,
// posts the report as "reportJson" to mvc/DynamicReports/New (or Edit/{id}) and then downloads
// its rows (mvc/DynamicReports/Show/{id}) or goes back to the list.
var ReportBuilder = (function () {
    var o, fields, report, columnList, filterBody;

    function $(id) { return document.getElementById(id); }

    function make(tag, text) {
        var e = document.createElement(tag);
        if (text !== undefined) e.textContent = text;
        return e;
    }

    function key(f) { return f.scope + '|' + f.fieldName; }

    function find(k) {
        for (var i = 0; i < fields.length; i++) if (key(fields[i]) === k) return fields[i];
        return null;
    }

    // A list of every field, grouped by scope.
    function fieldSelect(selected) {
        var select = make('select'), group = null;
        for (var i = 0; i < fields.length; i++) {
            var f = fields[i];
            if (!group || group.label !== f.scope) {
                group = make('optgroup');
                group.label = f.scope;
                select.appendChild(group);
            }
            var option = make('option', f.fieldDisplay);
            option.value = key(f);
            option.selected = key(f) === selected;
            group.appendChild(option);
        }
        return select;
    }

    function removeButton(row) {
        var b = make('button', 'Remove');
        b.type = 'button';
        b.onclick = function () { row.parentNode.removeChild(row); };
        return b;
    }

    function addColumn(k) {
        var f = find(k);
        if (!f) return;
        var li = make('li', f.scope + ': ' + f.fieldDisplay + ' ');
        li.setAttribute('data-key', k);
        li.appendChild(removeButton(li));
        columnList.appendChild(li);
    }

    function input(value, placeholder) {
        var i = make('input');
        i.type = 'text';
        i.value = value || '';
        if (placeholder) i.placeholder = placeholder;
        return i;
    }

    // The value boxes of one filter, as its field's input type asks.
    function fillValue(td, f, e) {
        td.innerHTML = '';
        if (f.inputType === 'choice') {
            var select = make('select');
            for (var i = 0; i < f.choices.length; i++) {
                var option = make('option', f.choices[i].text);
                option.value = f.choices[i].value;
                option.selected = f.choices[i].value === e.stringValue;
                select.appendChild(option);
            }
            td.appendChild(select);
        } else if (f.inputType === 'decimal') {
            td.appendChild(input(e.decimalMinValue, 'from'));
            td.appendChild(input(e.decimalMaxValue, 'to'));
        } else if (f.inputType === 'date') {
            td.appendChild(input(e.dateMinValue, 'from MM/DD/YYYY'));
            td.appendChild(input(e.dateMaxValue, 'to MM/DD/YYYY'));
        } else {
            td.appendChild(input(e.stringValue, 'contains'));
        }
    }

    function checkbox(checked) {
        var c = make('input');
        c.type = 'checkbox';
        c.checked = !!checked;
        return c;
    }

    function cell(tr, child) {
        var td = make('td');
        if (child) td.appendChild(child);
        tr.appendChild(td);
        return td;
    }

    function addFilter(e) {
        var tr = make('tr'), select = fieldSelect(e.scope + '|' + e.fieldName);
        var operator = make('select');
        operator.appendChild(make('option', 'AND'));
        operator.appendChild(make('option', 'OR'));
        operator.value = e.booleanOperator === 'OR' ? 'OR' : 'AND';
        cell(tr, checkbox(e.invert));
        cell(tr, checkbox(e.openBracket));
        cell(tr, select);
        var value = cell(tr);
        cell(tr, checkbox(e.closeBracket));
        cell(tr, operator);
        cell(tr, removeButton(tr));
        fillValue(value, find(select.value), e);
        select.onchange = function () { fillValue(value, find(select.value), {}); };
        filterBody.appendChild(tr);
    }

    // The report as the controller reads it, or null (with a message) when it cannot be run.
    function collect(saved) {
        var data = { id: report.id, title: $(o.title).value, uniqueRowsOnly: $(o.unique).checked, saved: saved, columns: [], expressions: [] };
        var errors = [], items = columnList.children, rows = filterBody.children;
        for (var i = 0; i < items.length; i++) {
            var f = find(items[i].getAttribute('data-key'));
            data.columns.push({ scope: f.scope, fieldName: f.fieldName, position: String(i) });
        }
        for (var j = 0; j < rows.length; j++) {
            var tds = rows[j].children, fc = find(tds[2].firstChild.value), boxes = tds[3].children;
            var e = { invert: tds[0].firstChild.checked, openBracket: tds[1].firstChild.checked, scope: fc.scope, fieldName: fc.fieldName,
                      closeBracket: tds[4].firstChild.checked, booleanOperator: tds[5].firstChild.value, position: String(j) };
            if (fc.inputType === 'decimal') {
                e.decimalMinValue = boxes[0].value; e.decimalMaxValue = boxes[1].value;
                if (isNaN(Number(e.decimalMinValue)) || isNaN(Number(e.decimalMaxValue))) errors.push(fc.fieldDisplay + ': enter numbers.');
            } else if (fc.inputType === 'date') {
                e.dateMinValue = boxes[0].value; e.dateMaxValue = boxes[1].value;
                if (!/^(\d{1,2}\/\d{1,2}\/\d{4})?$/.test(e.dateMinValue) || !/^(\d{1,2}\/\d{1,2}\/\d{4})?$/.test(e.dateMaxValue))
                    errors.push(fc.fieldDisplay + ': enter dates as MM/DD/YYYY.');
            } else {
                e.stringValue = boxes[0].value;
            }
            data.expressions.push(e);
        }
        if (!data.columns.length) errors.push('Add at least one column.');
        if (!data.expressions.length) errors.push('Add at least one filter.');
        $('report-error').textContent = errors.join(' ');
        return errors.length ? null : data;
    }

    // mode: "run" saves and downloads, "preview" downloads an unsaved copy, "exit" saves and
    // goes back to the list.
    function save(mode) {
        var data = collect(mode !== 'preview');
        if (!data) return false;
        var url = o.root + '/mvc/DynamicReports/' + (mode !== 'preview' && report.id !== '0' ? 'Edit/' + report.id : 'New');
        var body = new FormData();
        body.append('reportJson', JSON.stringify(data));
        Gm.request('POST', url, body, function (xhr) {
            if (xhr.status < 200 || xhr.status >= 300) {
                $('report-error').textContent = 'The report could not be saved (' + xhr.status + ').';
                return;
            }
            var id = String(JSON.parse(xhr.responseText).id);
            if (mode !== 'preview') {
                report.id = id;
                $(o.report).value = JSON.stringify(report);
            }
            window.location = o.root + (mode === 'exit' ? '/Reports/Dynamic/List.aspx' : '/mvc/DynamicReports/Show/' + id);
        });
        return false;
    }

    function cancel() {
        window.location = o.root + '/Reports/Dynamic/List.aspx';
        return false;
    }

    function init(options) {
        o = options;
        fields = JSON.parse($(o.fields).value);
        report = JSON.parse($(o.report).value);
        columnList = $('report-columns');
        filterBody = document.querySelector('#report-filters tbody');
        $(o.title).value = report.title || '';
        $(o.unique).checked = !!report.uniqueRowsOnly;
        var picker = $('report-column-field');
        picker.parentNode.replaceChild(fieldSelect(), picker);
        picker = document.querySelector('#report-add-column').previousElementSibling;
        picker.id = 'report-column-field';
        $('report-add-column').onclick = function () { addColumn(picker.value); };
        $('report-add-filter').onclick = function () { addFilter({ scope: fields[0].scope, fieldName: fields[0].fieldName }); };
        var columns = report.columns.slice().sort(function (a, b) { return a.position - b.position; });
        for (var i = 0; i < columns.length; i++) addColumn(columns[i].scope + '|' + columns[i].fieldName);
        var expressions = report.expressions.slice().sort(function (a, b) { return a.position - b.position; });
        for (var j = 0; j < expressions.length; j++) addFilter(expressions[j]);
    }

    return { init: init, save: save, cancel: cancel };
})();
