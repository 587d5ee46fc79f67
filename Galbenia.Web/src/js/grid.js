// Galbenia.Web client: the grid (Grid.cs writes its header table and an empty GridBody div; the
// rows, their cells and editors are written here) with its columns, and the pager under a grid
// whose data source pages, which asks Galbenia.Web.Script.DataService.GetPagerData for later
// pages and new queries.

// ---- The data service: no page includes its proxy (/Galbenia.Web/Galbenia.Web.Script.DataService.ajax/js),
// so the pager's call is defined here in the proxy's form ----
Type.registerNamespace('Galbenia.Web.Script');
if (!Galbenia.Web.Script.DataService) {
    Galbenia.Web.Script.DataService = function () {
        Galbenia.Web.Script.DataService.initializeBase(this);
    };
    Galbenia.Web.Script.DataService.prototype = {
        // The page's globals (__rootURI) are written after its scripts, so the path is read at the call.
        _get_path: function () {
            return this.get_path() || (typeof __rootURI === 'string' ? __rootURI : '/') + 'Galbenia.Web/Galbenia.Web.Script.DataService.ajax';
        },
        // The answer: {itemList, itemCount}. queryParams null pages through the source's query;
        // an object replaces the source's parameters (a new query).
        GetPagerData: function (pagerId, queryParams, orders, filter, first, count, succeededCallback, failedCallback, userContext) {
            return this._invoke(this._get_path(), 'GetPagerData', false, { pagerId: pagerId, queryParams: queryParams,
                orders: orders, filter: filter, first: first, count: count }, succeededCallback, failedCallback, userContext);
        }
    };
    Galbenia.Web.Script.DataService.registerClass('Galbenia.Web.Script.DataService', Sys.Net.WebServiceProxy);
    Galbenia.Web.Script.DataService._staticInstance = new Galbenia.Web.Script.DataService();
}

// ---- Columns: each fills its cell of a row, as text or, in a grid that edits, as an editor ----
Sys.UI.Controls.Column = function () {
    Sys.UI.Controls.Column.initializeBase(this);
    this._grid = null;
    this._index = -1;
    this._dataField = null;
    this._readOnly = false;
    this._enabled = true;
    this._designVisible = true;
    this._designWidth = 0;
    this._textAlign = null;
};
Sys.UI.Controls.Column.prototype = {
    get_grid: function () { return this._grid; },
    get_form: function () { return this._grid ? this._grid.get_form() : null; },
    get_dataField: function () { return this._dataField; },
    get_visible: function () { return this._designVisible !== false; },
    // The width of the header cell that the server wrote for the column.
    _width: function () {
        if (!this._cellWidth) {
            var header = document.getElementById(this._grid.get_element().id + '_column' + this._index);
            this._cellWidth = (header && parseInt(header.getAttribute('width'), 10)) || this._designWidth || 85;
        }
        return this._cellWidth;
    },
    _editable: function () {
        return this._grid._editable() && !this._readOnly && this._enabled !== false;
    },
    _text: function (value) {
        return value instanceof Date ? Sys.UI.Controls.DateEdit.format(value) : value === null || value === undefined ? '' : String(value);
    },
    _value: function (item) {
        return this._dataField ? item[$member(item, this._dataField)] : undefined;
    },
    _fill: function (cell, item, isNew) {
        if (this._editable()) {
            cell.appendChild(this._editor(item));
        } else {
            cell.textContent = this._text(this._value(item));
            cell.title = cell.textContent;
        }
    },
    _editor: function (item) {
        var column = this;
        var input = document.createElement('input');
        input.className = 'GridEditor';
        input.value = this._text(this._value(item));
        if (this._maxLength > 0) {
            input.maxLength = this._maxLength;
        }
        input.addEventListener('change', function () { column._grid._cellChanged(column, item, column._read(input)); });
        return input;
    },
    _read: function (input) {
        return input.value;
    }
};
Sys.UI.Controls.Column.registerClass('Sys.UI.Controls.Column', Sys.Component);
Sys.Component.defineEvents(Sys.UI.Controls.Column, ['change', 'click', 'buttonClick', 'selected']);

Sys.UI.Controls.TextColumn = function () {
    Sys.UI.Controls.TextColumn.initializeBase(this);
};
Sys.UI.Controls.TextColumn.registerClass('Sys.UI.Controls.TextColumn', Sys.UI.Controls.Column);

// ---- NumberColumn: right-aligned; an edited cell holds a number, null when empty ----
Sys.UI.Controls.NumberColumn = function () {
    Sys.UI.Controls.NumberColumn.initializeBase(this);
};
Sys.UI.Controls.NumberColumn.prototype = {
    _text: function (value) {
        if (typeof value === 'number' && this._decimalDigits > 0) {
            return value.toFixed(this._decimalDigits);
        }
        return value === null || value === undefined ? '' : String(value);
    },
    _editor: function (item) {
        var input = Sys.UI.Controls.Column.prototype._editor.call(this, item);
        input.setAttribute('inputmode', 'decimal');
        input.style.textAlign = 'right';
        return input;
    },
    _read: function (input) {
        var text = input.value.replace(/,/g, '').trim();
        var value = text === '' ? null : Number(text);
        return value === null || isNaN(value) ? null : value;
    }
};
Sys.UI.Controls.NumberColumn.registerClass('Sys.UI.Controls.NumberColumn', Sys.UI.Controls.Column);

// ---- DateColumn: "yyyy-MM-dd"; an edited cell holds that text, null when empty ----
Sys.UI.Controls.DateColumn = function () {
    Sys.UI.Controls.DateColumn.initializeBase(this);
};
Sys.UI.Controls.DateColumn.prototype = {
    _text: function (value) {
        return Sys.UI.Controls.DateEdit.format(value);
    },
    _editor: function (item) {
        var input = Sys.UI.Controls.Column.prototype._editor.call(this, item);
        input.type = 'date';
        return input;
    },
    _read: function (input) {
        return input.value || null;
    }
};
Sys.UI.Controls.DateColumn.registerClass('Sys.UI.Controls.DateColumn', Sys.UI.Controls.Column);

// ---- CheckBoxColumn: a check box for a true/false member ----
Sys.UI.Controls.CheckBoxColumn = function () {
    Sys.UI.Controls.CheckBoxColumn.initializeBase(this);
};
Sys.UI.Controls.CheckBoxColumn._isTrue = function (value) {
    return value === true || value === 1 || String(value).toLowerCase() === 'true' || value === '1';
};
Sys.UI.Controls.CheckBoxColumn.prototype = {
    _fill: function (cell, item, isNew) {
        var column = this;
        var box = document.createElement('input');
        box.type = 'checkbox';
        box.checked = Sys.UI.Controls.CheckBoxColumn._isTrue(this._value(item));
        if (this._editable()) {
            box.addEventListener('change', function () { column._grid._cellChanged(column, item, box.checked); });
        } else {
            box.tabIndex = -1;
            box.addEventListener('click', function (e) { e.preventDefault(); });
        }
        cell.appendChild(box);
    }
};
Sys.UI.Controls.CheckBoxColumn.registerClass('Sys.UI.Controls.CheckBoxColumn', Sys.UI.Controls.Column);

// ---- MultiSelectColumn: the row check (ShowSelect) of get_selectedItems, kept by the grid,
// not in the rows; its header box checks every row shown ----
Sys.UI.Controls.MultiSelectColumn = function () {
    Sys.UI.Controls.MultiSelectColumn.initializeBase(this);
    this._showHeaderCheckBox = true;
};
Sys.UI.Controls.MultiSelectColumn.prototype = {
    _fill: function (cell, item, isNew) {
        if (isNew) {
            return;
        }
        var grid = this._grid;
        var box = document.createElement('input');
        box.type = 'checkbox';
        box.checked = grid._checked.indexOf(item) >= 0;
        box.addEventListener('change', function () { grid._check(item, box.checked); });
        cell.appendChild(box);
    },
    _writeHeader: function () {
        var grid = this._grid;
        var header = document.getElementById(grid.get_element().id + '_column' + this._index);
        if (!header) {
            return;
        }
        var caption = header.querySelector('.GridHeaderCaptionText') || header;
        caption.textContent = '';
        if (this._showHeaderCheckBox !== false) {
            var box = this._headerBox = document.createElement('input');
            box.type = 'checkbox';
            box.addEventListener('change', function () {
                grid._checked = box.checked ? grid._items.slice() : [];
                grid._render();
            });
            caption.appendChild(box);
        }
    }
};
Sys.UI.Controls.MultiSelectColumn.registerClass('Sys.UI.Controls.MultiSelectColumn', Sys.UI.Controls.CheckBoxColumn);

// ---- ButtonColumn: in a grid that edits, an editor with a button (event buttonClick) ----
Sys.UI.Controls.ButtonColumn = function () {
    Sys.UI.Controls.ButtonColumn.initializeBase(this);
};
Sys.UI.Controls.ButtonColumn.prototype = {
    _editor: function (item) {
        var column = this;
        var box = document.createElement('span');
        box.className = 'GridButtonEditor';
        box.appendChild(Sys.UI.Controls.Column.prototype._editor.call(this, item));
        var button = document.createElement('button');
        button.type = 'button';
        button.className = 'EditButton';
        button.textContent = '…';
        button.addEventListener('click', function () { column._onButtonClick(item); });
        box.appendChild(button);
        return box;
    },
    _onButtonClick: function (item) {
        this.raiseEvent('buttonClick', { item: item, index: this._grid._items.indexOf(item) });
    }
};
Sys.UI.Controls.ButtonColumn.registerClass('Sys.UI.Controls.ButtonColumn', Sys.UI.Controls.Column);

// ---- SelectorColumn: the button opens SelectorPage as a dialog with the row's values; the row
// that it closes with gives its members to the grid's row (the column's own member, when the
// chosen row has none of that name, its FullName, else Name); then events selected and change ----
Sys.UI.Controls.SelectorColumn = function () {
    Sys.UI.Controls.SelectorColumn.initializeBase(this);
};
Sys.UI.Controls.SelectorColumn.prototype = {
    _onButtonClick: function (item) {
        Sys.UI.Controls.ButtonColumn.prototype._onButtonClick.call(this, item);
        if (!this._selectorPage) {
            return;
        }
        var column = this;
        var params = {};
        for (var name in item) {
            params[name] = item[name];
        }
        this.get_form().openDialog(this._selectorPage, params, function (result) {
            var chosen = Array.isArray(result) ? result[0] : result;
            if (!chosen || typeof chosen !== 'object') {
                return;
            }
            var grid = column._grid;
            for (var member in chosen) {
                item[member] = chosen[member];
            }
            var field = column._dataField;
            if (field && !Object.prototype.hasOwnProperty.call(chosen, $member(chosen, field))) {
                var fullName = chosen[$member(chosen, 'FullName')];
                item[$member(item, field)] = fullName !== undefined ? fullName : chosen[$member(chosen, 'Name')];
            }
            var index = grid._added(item);
            grid._redrawRow(item);
            column.raiseEvent('selected', { item: chosen, row: item, index: index });
            grid.raiseEvent('change', { item: item, index: index, column: column, dataField: field, value: item[$member(item, field)] });
        });
    }
};
Sys.UI.Controls.SelectorColumn.registerClass('Sys.UI.Controls.SelectorColumn', Sys.UI.Controls.ButtonColumn);

// ---- RowDeleteColumn: a mark that deletes its row (event click first: args.cancel keeps it) ----
Sys.UI.Controls.RowDeleteColumn = function () {
    Sys.UI.Controls.RowDeleteColumn.initializeBase(this);
};
Sys.UI.Controls.RowDeleteColumn.prototype = {
    _fill: function (cell, item, isNew) {
        if (isNew) {
            return;
        }
        var column = this;
        var mark = document.createElement('span');
        mark.className = 'GridRowDelete';
        mark.textContent = '×';
        mark.title = '删除';
        mark.addEventListener('click', function (e) {
            e.stopPropagation();
            var grid = column._grid;
            var args = { item: item, index: grid._items.indexOf(item), cancel: false };
            column.raiseEvent('click', args);
            if (!args.cancel && grid._items.indexOf(item) >= 0) {
                grid.deleteRow(grid._items.indexOf(item));
                grid.raiseEvent('change', { item: item, index: args.index, deleted: true });
            }
        });
        cell.appendChild(mark);
    }
};
Sys.UI.Controls.RowDeleteColumn.registerClass('Sys.UI.Controls.RowDeleteColumn', Sys.UI.Controls.Column);

// ---- Grid: the rows (objects) of its DataSource or of the pager's pages ----
Sys.UI.Controls.Grid = function (element) {
    Sys.UI.Controls.Grid.initializeBase(this, [element]);
    this._columnsParams = [];
    this._columns = [];
    this._dataSource = null;
    this._items = [];
    this._checked = [];
    this._selectedIndex = -1;
    this._first = 0;
    this._readOnly = true;
    this._modifyOnly = false;
    this._showRowNo = true;
    this._pagerId = null;
    this._pager = null;
    this._tbody = null;
    this._newRow = null;
};
// The rows of an answer: an array of objects, a page ({fields, rows} of value arrays) or
// GetPagerData's answer ({itemList, itemCount}).
Sys.UI.Controls.Grid._rows = function (data) {
    if (!data) {
        return [];
    }
    if (Array.isArray(data)) {
        return data.slice();
    }
    if (data.itemList !== undefined) {
        return Sys.UI.Controls.Grid._rows(data.itemList);
    }
    if (data.fields && data.rows) {
        return data.rows.map(function (values) {
            var row = {};
            for (var i = 0; i < data.fields.length; i++) {
                row[data.fields[i]] = values[i];
            }
            return row;
        });
    }
    return [];
};
Sys.UI.Controls.Grid.prototype = {
    set_columnsParams: function (value) { this._columnsParams = value || []; },
    set_dataSource: function (value) {
        this._dataSource = value;
        if (this._tbody) {
            this._setRows(value, 0);
        }
    },
    get_items: function () { return this._items.slice(); },
    set_items: function (rows) { this._setRows(rows, 0); },
    // As a DataField of the form, the grid's value is its rows.
    get_value: function () { return this.get_items(); },
    set_value: function (rows) { this.set_items(rows); },
    set_readOnly: function (value) {
        this._readOnly = !!value;
        this._render();
    },
    get_selectedIndex: function () { return this._selectedIndex; },
    get_selectedItem: function () {
        return this._selectedIndex >= 0 ? this._items[this._selectedIndex] : null;
    },
    // The checked rows of a shown MultiSelectColumn, else the selected row.
    get_selectedItems: function () {
        var grid = this;
        var check = this._columns.some(function (c) { return c instanceof Sys.UI.Controls.MultiSelectColumn && c.get_visible(); });
        if (check) {
            return this._items.filter(function (item) { return grid._checked.indexOf(item) >= 0; });
        }
        return this._selectedIndex >= 0 ? [this._items[this._selectedIndex]] : [];
    },
    appendRow: function (row) {
        var item = row || {};
        this._items.push(item);
        if (this._tbody) {
            this._tbody.insertBefore(this._createRow(item, false), this._newRow);
        }
        return this._items.length - 1;
    },
    deleteRow: function (index) {
        if (index < 0 || index >= this._items.length) {
            return;
        }
        var item = this._items.splice(index, 1)[0];
        var checked = this._checked.indexOf(item);
        if (checked >= 0) {
            this._checked.splice(checked, 1);
        }
        var selected = this._selectedIndex;
        if (selected >= index) {
            this._selectedIndex = selected === index ? -1 : selected - 1;
        }
        this._render();
        if (selected === index) {
            this.raiseEvent('selectionChanged', { item: null, index: -1 });
        }
    },
    // A paged grid asks its pager for page 1 with these query params (the whole set that the
    // source takes; none: the last ones); else it shows its rows again.
    refresh: function (queryParams) {
        var pager = this.get_pager();
        if (pager) {
            pager._load(0, queryParams);
        } else {
            this._render();
        }
    },
    get_pager: function () {
        return this._pager || (this._pagerId && this._form ? this._form.getControl(this._pagerId) : null);
    },
    _editable: function () {
        return !this._readOnly && this._enabled !== false;
    },
    _setRows: function (rows, first) {
        this._items = Sys.UI.Controls.Grid._rows(rows);
        this._first = first || 0;
        this._checked = [];
        this._columns.forEach(function (c) {
            if (c._headerBox) {
                c._headerBox.checked = false;
            }
        });
        var selected = this._selectedIndex;
        this._selectedIndex = -1;
        this._render();
        if (selected >= 0) {
            this.raiseEvent('selectionChanged', { item: null, index: -1 });
        }
    },
    _select: function (index) {
        if (index === this._selectedIndex) {
            return;
        }
        var rows = this._tbody ? this._tbody.rows : [];
        if (this._selectedIndex >= 0 && rows[this._selectedIndex]) {
            rows[this._selectedIndex].className = 'GridRow';
        }
        this._selectedIndex = index;
        if (index >= 0 && rows[index]) {
            rows[index].className = 'GridRow GridRowSelected';
        }
        this.raiseEvent('selectionChanged', { item: this.get_selectedItem(), index: index });
    },
    _check: function (item, checked) {
        var i = this._checked.indexOf(item);
        if (checked && i < 0) {
            this._checked.push(item);
        } else if (!checked && i >= 0) {
            this._checked.splice(i, 1);
        }
    },
    _visibleColumns: function () {
        return this._columns.filter(function (c) { return c.get_visible(); });
    },
    _rowNoWidth: function () {
        return this._rowNoColumnWidth > 0 ? this._rowNoColumnWidth : 40;
    },
    // One row: the row number, then a cell per shown column. The new row (isNew) is the empty
    // row of a grid that edits; its item joins the rows at its first edit.
    _createRow: function (item, isNew) {
        var row = document.createElement('tr');
        var index = isNew ? -1 : this._items.indexOf(item);
        row.className = index >= 0 && index === this._selectedIndex ? 'GridRow GridRowSelected' : 'GridRow';
        row._item = item;
        if (this._showRowNo) {
            var no = row.insertCell(-1);
            no.className = 'GridRowNo';
            no.style.width = this._rowNoWidth() + 'px';
            no.textContent = isNew ? '*' : this._first + index + 1;
        }
        var columns = this._visibleColumns();
        for (var i = 0; i < columns.length; i++) {
            var cell = row.insertCell(-1);
            cell.style.width = columns[i]._width() + 'px';
            if (columns[i]._textAlign) {
                cell.style.textAlign = columns[i]._textAlign;
            }
            columns[i]._fill(cell, item, isNew);
        }
        return row;
    },
    _render: function () {
        if (!this._tbody) {
            return;
        }
        this._tbody.textContent = '';
        for (var i = 0; i < this._items.length; i++) {
            this._tbody.appendChild(this._createRow(this._items[i], false));
        }
        this._newRow = null;
        if (this._editable() && !this._modifyOnly) {
            this._newRow = this._tbody.appendChild(this._createRow({}, true));
        }
    },
    // The row of an item written again (after a selector filled it).
    _redrawRow: function (item) {
        for (var i = 0; this._tbody && i < this._tbody.rows.length; i++) {
            if (this._tbody.rows[i]._item === item) {
                this._tbody.replaceChild(this._createRow(item, false), this._tbody.rows[i]);
                return;
            }
        }
    },
    // The new row's item becomes a row of the grid at its first edit, and a new empty row follows.
    _added: function (item) {
        var row = this._newRow;
        if (row && row._item === item) {
            this._items.push(item);
            this._newRow = this._tbody.appendChild(this._createRow({}, true));
            if (this._showRowNo) {
                row.cells[0].textContent = this._first + this._items.length;
            }
            // The row check and the delete mark, which the new row goes without.
            var columns = this._visibleColumns();
            for (var i = 0; i < columns.length; i++) {
                if (columns[i] instanceof Sys.UI.Controls.MultiSelectColumn || columns[i] instanceof Sys.UI.Controls.RowDeleteColumn) {
                    columns[i]._fill(row.cells[i + (this._showRowNo ? 1 : 0)], item, false);
                }
            }
        }
        return this._items.indexOf(item);
    },
    _cellChanged: function (column, item, value) {
        item[$member(item, column._dataField)] = value;
        var index = this._added(item);
        var args = { item: item, index: index, column: column, dataField: column._dataField, value: value };
        column.raiseEvent('change', args);
        this.raiseEvent('change', args);
    },
    _rowOf: function (element) {
        while (element && element !== this._element) {
            if (element.tagName === 'TR' && element.parentNode === this._tbody) {
                return element;
            }
            element = element.parentNode;
        }
        return null;
    },
    _createColumns: function () {
        this._columns = [];
        for (var i = 0; i < this._columnsParams.length; i++) {
            var params = this._columnsParams[i];
            var column = new (params.type || Sys.UI.Controls.Column)();
            column._grid = this;
            column._index = i;
            for (var name in params.properties || {}) {
                if (typeof column['set_' + name] === 'function') {
                    column['set_' + name](params.properties[name]);
                } else {
                    column['_' + name] = params.properties[name];
                }
            }
            for (var event in params.events || {}) {
                if (params.events[event]) {
                    column.addHandler(event, params.events[event]);
                }
            }
            this._columns.push(column);
        }
    },
    initialize: function () {
        Sys.UI.Controls.Grid.callBaseMethod(this, 'initialize');
        var grid = this;
        this._createColumns();
        var body = this._element && this._element.querySelector('.GridBody');
        if (!body) {
            return;
        }
        var table = document.createElement('table');
        table.className = 'GridTable';
        var width = (this._showRowNo ? this._rowNoWidth() + 1 : 0) + 1;
        this._visibleColumns().forEach(function (c) {
            width += c._width() + 1;
            if (c._writeHeader) {
                c._writeHeader();
            }
        });
        table.style.width = width + 'px';
        this._tbody = table.appendChild(document.createElement('tbody'));
        body.appendChild(table);
        // The header scrolls with the body.
        var header = this._element.querySelector('.GridHeaderBar');
        if (header) {
            body.addEventListener('scroll', function () { header.scrollLeft = body.scrollLeft; });
        }
        table.addEventListener('click', function (e) {
            var row = grid._rowOf(e.target);
            var index = row ? grid._items.indexOf(row._item) : -1;
            if (index >= 0) {
                grid._select(index);
                grid.raiseEvent('rowClick', { item: row._item, index: index });
            }
        });
        table.addEventListener('dblclick', function (e) {
            var row = grid._rowOf(e.target);
            var index = row ? grid._items.indexOf(row._item) : -1;
            if (index >= 0) {
                grid._select(index);
                grid.raiseEvent('rowDblClick', { item: row._item, index: index });
            }
        });
        this._setRows(this._dataSource, 0);
    }
};
Sys.UI.Controls.Grid.registerClass('Sys.UI.Controls.Grid', Sys.UI.Control);
Sys.Component.defineEvents(Sys.UI.Controls.Grid, ['rowClick', 'rowDblClick', 'selectionChanged']);

// ---- Pager: the pages of its grid (target) and the item count; a page is asked of
// GetPagerData by the pager's client id (the session holds its source as "pi_" + that id) ----
Sys.UI.Controls.Pager = function (element) {
    Sys.UI.Controls.Pager.initializeBase(this, [element]);
    this._target = null;
    this._pageSize = 10;
    this._itemCount = 0;
    this._pageIndex = 0;
    this._numericButtonCount = 10;
    this._showItemCount = true;
    this._queryParams = null;
    this._loading = false;
};
Sys.UI.Controls.Pager.prototype = {
    get_pageCount: function () {
        return Math.max(1, Math.ceil(this._itemCount / this._pageSize));
    },
    get_grid: function () {
        return this._form && this._target ? this._form.getControl(this._target) : null;
    },
    gotoPage: function (pageIndex) {
        this._load(pageIndex);
    },
    // Page pageIndex of the query in force; with queryParams, page 1 of a new query (an object
    // replaces the source's parameters; undefined asks again with the last ones).
    _load: function (pageIndex, queryParams) {
        if (this._loading) {
            return;
        }
        var pager = this;
        var params = null;
        if (arguments.length > 1) {
            params = queryParams === undefined ? this._queryParams : queryParams;
            this._queryParams = params;
        }
        var first = pageIndex * this._pageSize;
        this._loading = true;
        Galbenia.Web.Script.DataService._staticInstance.GetPagerData(this._element.id, params, null, null, first, this._pageSize,
            function (answer) {
                pager._loading = false;
                answer = answer || {};
                pager._itemCount = answer.itemCount || 0;
                pager._pageIndex = pageIndex;
                var grid = pager.get_grid();
                if (grid) {
                    grid._setRows(answer.itemList, first);
                }
                pager._render();
                pager.raiseEvent('pageIndexChanged', { pageIndex: pageIndex });
            },
            function (error) {
                pager._loading = false;
                $common.alert(error.get_message());
            });
    },
    _button: function (text, pageIndex, current) {
        var pager = this;
        var button = document.createElement('button');
        button.type = 'button';
        button.textContent = text;
        if (current) {
            button.className = 'PagerCurrent';
        }
        button.disabled = current || pageIndex < 0 || pageIndex >= this.get_pageCount();
        button.addEventListener('click', function () { pager.gotoPage(pageIndex); });
        return button;
    },
    _render: function () {
        var element = this._element;
        if (!element) {
            return;
        }
        element.textContent = '';
        var count = this.get_pageCount();
        var index = this._pageIndex;
        element.appendChild(this._button('首页', index > 0 ? 0 : -1));
        element.appendChild(this._button('上一页', index - 1));
        var from = Math.max(0, Math.min(index - Math.floor(this._numericButtonCount / 2), count - this._numericButtonCount));
        var to = Math.min(count, from + this._numericButtonCount);
        for (var i = from; i < to; i++) {
            element.appendChild(this._button(String(i + 1), i, i === index));
        }
        element.appendChild(this._button('下一页', index + 1));
        element.appendChild(this._button('末页', index < count - 1 ? count - 1 : -1));
        var info = document.createElement('span');
        info.className = 'PagerInfo';
        info.textContent = '第 ' + (index + 1) + '/' + count + ' 页' + (this._showItemCount !== false ? '，共 ' + this._itemCount + ' 条' : '');
        element.appendChild(info);
    },
    initialize: function () {
        var grid = this.get_grid();
        if (grid) {
            grid._pager = this;
        }
        this._render();
    }
};
Sys.UI.Controls.Pager.registerClass('Sys.UI.Controls.Pager', Sys.UI.Control);
Sys.Component.defineEvents(Sys.UI.Controls.Pager, ['pageIndexChanged']);
