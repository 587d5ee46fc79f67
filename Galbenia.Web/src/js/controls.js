// Galbenia.Web client: the controls that a page's editors and buttons are, over the html that the
// server writes for them (Label, TextEdit, PasswordEdit, MemoEdit, HiddenField, NumberEdit,
// DateEdit, ButtonEdit, SelectorEdit, DropDownEdit, CheckBox, Button, VerificationCode).

// ---- Label: a span ----
Sys.UI.Controls.Label = function (element) {
    Sys.UI.Controls.Label.initializeBase(this, [element]);
};
Sys.UI.Controls.Label.prototype = {
    get_value: function () { return this.get_text(); },
    set_value: function (value) { this.set_text(value); },
    initialize: function () {
        var label = this;
        if (this._element) {
            this._element.addEventListener('click', function () { label.raiseEvent('click', {}); });
        }
    }
};
Sys.UI.Controls.Label.registerClass('Sys.UI.Controls.Label', Sys.UI.Control);

// ---- Edits: an input (or a text area) whose value is a string ----
Sys.UI.Controls.TextEdit = function (element) {
    Sys.UI.Controls.TextEdit.initializeBase(this, [element]);
};
Sys.UI.Controls.TextEdit.prototype = {
    get_value: function () { return this._element ? this._element.value : ''; },
    get_text: function () { return this.get_value(); },
    set_text: function (value) { this.set_value(value); },
    initialize: function () {
        Sys.UI.Controls.TextEdit.callBaseMethod(this, 'initialize');
        var edit = this;
        var element = this._element;
        if (!element) {
            return;
        }
        if (this._text !== undefined && this._text !== null) {
            this.set_value(this._text);
        }
        if (this._value !== undefined && this._value !== null) {
            this.set_value(this._value);
        }
        element.addEventListener('change', function () { edit.raiseEvent('change', { value: edit.get_value() }); });
        element.addEventListener('focus', function () { edit.raiseEvent('focus', {}); });
        element.addEventListener('blur', function () { edit.raiseEvent('blur', {}); });
        element.addEventListener('keydown', function (e) {
            if (e.key === 'Enter' && element.tagName !== 'TEXTAREA') {
                edit.raiseEvent('enterPress', {});
            }
        });
    }
};
Sys.UI.Controls.TextEdit.registerClass('Sys.UI.Controls.TextEdit', Sys.UI.Control);

Sys.UI.Controls.PasswordEdit = function (element) {
    Sys.UI.Controls.PasswordEdit.initializeBase(this, [element]);
};
Sys.UI.Controls.PasswordEdit.registerClass('Sys.UI.Controls.PasswordEdit', Sys.UI.Controls.TextEdit);

Sys.UI.Controls.MemoEdit = function (element) {
    Sys.UI.Controls.MemoEdit.initializeBase(this, [element]);
};
Sys.UI.Controls.MemoEdit.registerClass('Sys.UI.Controls.MemoEdit', Sys.UI.Controls.TextEdit);

Sys.UI.Controls.HiddenField = function (element) {
    Sys.UI.Controls.HiddenField.initializeBase(this, [element]);
};
Sys.UI.Controls.HiddenField.registerClass('Sys.UI.Controls.HiddenField', Sys.UI.Controls.TextEdit);

// ---- NumberEdit: a number, null when empty ----
Sys.UI.Controls.NumberEdit = function (element) {
    Sys.UI.Controls.NumberEdit.initializeBase(this, [element]);
};
Sys.UI.Controls.NumberEdit.prototype = {
    get_value: function () {
        var text = this._element ? this._element.value.replace(/,/g, '').trim() : '';
        var value = text === '' ? null : Number(text);
        return value === null || isNaN(value) ? null : value;
    },
    initialize: function () {
        Sys.UI.Controls.NumberEdit.callBaseMethod(this, 'initialize');
        if (this._element) {
            this._element.setAttribute('inputmode', 'decimal');
            this._element.style.textAlign = 'right';
        }
    }
};
Sys.UI.Controls.NumberEdit.registerClass('Sys.UI.Controls.NumberEdit', Sys.UI.Controls.TextEdit);

// ---- DateEdit: "yyyy-MM-dd", the browser's date input ----
Sys.UI.Controls.DateEdit = function (element) {
    Sys.UI.Controls.DateEdit.initializeBase(this, [element]);
};
Sys.UI.Controls.DateEdit.format = function (value) {
    if (value instanceof Date) {
        var pad = function (n) { return (n < 10 ? '0' : '') + n; };
        return value.getFullYear() + '-' + pad(value.getMonth() + 1) + '-' + pad(value.getDate());
    }
    return value === null || value === undefined ? '' : String(value).substring(0, 10).replace(/\//g, '-');
};
Sys.UI.Controls.DateEdit.prototype = {
    set_value: function (value) {
        if (this._element) {
            this._element.value = Sys.UI.Controls.DateEdit.format(value);
        }
    },
    initialize: function () {
        if (this._element) {
            this._element.type = 'date';
        }
        Sys.UI.Controls.DateEdit.callBaseMethod(this, 'initialize');
        if (this._element && !this._element.value && this._defaultValue) {
            this.set_value(this._defaultValue);
        }
    }
};
Sys.UI.Controls.DateEdit.registerClass('Sys.UI.Controls.DateEdit', Sys.UI.Controls.TextEdit);

// ---- ButtonEdit: an edit with a button after it (event buttonClick) ----
Sys.UI.Controls.ButtonEdit = function (element) {
    Sys.UI.Controls.ButtonEdit.initializeBase(this, [element]);
    this._button = null;
};
Sys.UI.Controls.ButtonEdit.prototype = {
    set_enabled: function (value) {
        Sys.UI.Controls.ButtonEdit.callBaseMethod(this, 'set_enabled', [value]);
        if (this._button) {
            this._button.disabled = !this._enabled;
        }
    },
    set_visible: function (value) {
        Sys.UI.Controls.ButtonEdit.callBaseMethod(this, 'set_visible', [value]);
        if (this._button) {
            this._button.style.display = this._visible ? '' : 'none';
        }
    },
    initialize: function () {
        Sys.UI.Controls.ButtonEdit.callBaseMethod(this, 'initialize');
        var edit = this;
        if (this._element && this._buttonVisible !== false) {
            var button = this._button = document.createElement('button');
            button.type = 'button';
            button.className = 'EditButton';
            button.textContent = '…';
            button.disabled = !this._enabled;
            button.style.display = this._visible ? '' : 'none';
            button.onclick = function () { edit._onButtonClick(); };
            this._element.parentNode.insertBefore(button, this._element.nextSibling);
        }
    },
    _onButtonClick: function () {
        this.raiseEvent('buttonClick', {});
    }
};
Sys.UI.Controls.ButtonEdit.registerClass('Sys.UI.Controls.ButtonEdit', Sys.UI.Controls.TextEdit);
Sys.Component.defineEvents(Sys.UI.Controls.ButtonEdit, ['buttonClick', 'selected']);

// ---- SelectorEdit: its button opens the selector page as a dialog; the chosen row gives the
// value (the row's member named like the DataField) and the text shown ----
Sys.UI.Controls.SelectorEdit = function (element) {
    Sys.UI.Controls.SelectorEdit.initializeBase(this, [element]);
    this._selectedValue = null;
};
Sys.UI.Controls.SelectorEdit.prototype = {
    get_value: function () {
        return this._selectedValue !== null ? this._selectedValue : Sys.UI.Controls.SelectorEdit.callBaseMethod(this, 'get_value');
    },
    set_value: function (value) {
        this._selectedValue = value === undefined ? null : value;
        Sys.UI.Controls.SelectorEdit.callBaseMethod(this, 'set_value', [value]);
    },
    get_text: function () { return this._element ? this._element.value : ''; },
    set_text: function (value) {
        if (this._element) {
            this._element.value = value === null || value === undefined ? '' : value;
        }
    },
    initialize: function () {
        Sys.UI.Controls.SelectorEdit.callBaseMethod(this, 'initialize');
        var edit = this;
        if (this._element) {
            // Typing replaces the chosen row's value with the text.
            this._element.addEventListener('input', function () { edit._selectedValue = null; });
        }
    },
    _onButtonClick: function () {
        this.raiseEvent('buttonClick', {});
        if (!this._selectorPage) {
            return;
        }
        var edit = this;
        this._form.openDialog(this._selectorPage, {}, function (row) {
            if (row === undefined || row === null) {
                return;
            }
            var item = Array.isArray(row) ? row[0] : row;
            if (item && typeof item === 'object') {
                var field = $member(item, edit._dataField);
                var text = item[$member(item, 'FullName')] !== undefined ? item[$member(item, 'FullName')] : item[$member(item, 'Name')];
                edit._selectedValue = field && Object.prototype.hasOwnProperty.call(item, field) ? item[field] : item;
                edit.set_text(text !== undefined ? text : edit._selectedValue);
            } else {
                edit.set_value(item);
            }
            edit.raiseEvent('selected', { item: row });
            edit.raiseEvent('change', { value: edit.get_value() });
        });
    }
};
Sys.UI.Controls.SelectorEdit.registerClass('Sys.UI.Controls.SelectorEdit', Sys.UI.Controls.ButtonEdit);

// ---- DropDownEdit: a list in place of the input; the value is the chosen item's value ----
Sys.UI.Controls.DropDownEdit = function (element) {
    Sys.UI.Controls.DropDownEdit.initializeBase(this, [element]);
    this._items = [];
    this._select = null;
    this._dataValueField = 'value';
    this._dataTextField = 'text';
};
Sys.UI.Controls.DropDownEdit.prototype = {
    get_items: function () { return this._items; },
    set_items: function (items) {
        this._items = items || [];
        if (this._select) {
            var value = this._select.value;
            this._fill();
            this._select.value = value;
        }
    },
    get_value: function () {
        if (!this._select || this._select.selectedIndex < 0) {
            return null;
        }
        return this._items[this._select.selectedIndex][this._dataValueField];
    },
    set_value: function (value) {
        if (!this._select) {
            this._value = value;
            return;
        }
        this._select.selectedIndex = -1;
        for (var i = 0; i < this._items.length; i++) {
            if (String(this._items[i][this._dataValueField]) === String(value)) {
                this._select.selectedIndex = i;
            }
        }
    },
    get_text: function () {
        return this._select && this._select.selectedIndex >= 0 ? this._select.options[this._select.selectedIndex].text : '';
    },
    set_text: function (value) {
        for (var i = 0; this._select && i < this._items.length; i++) {
            if (this._items[i][this._dataTextField] === value) {
                this._select.selectedIndex = i;
            }
        }
    },
    set_enabled: function (value) {
        this._enabled = value !== false;
        if (this._select) {
            this._select.disabled = !this._enabled;
        }
    },
    set_readOnly: function (value) {
        if (this._select) {
            this._select.disabled = !!value;
        }
    },
    set_visible: function (value) {
        Sys.UI.Controls.DropDownEdit.callBaseMethod(this, 'set_visible', [value]);
        if (this._select) {
            this._select.style.display = this._visible ? '' : 'none';
            this._element.style.display = 'none';
        }
    },
    focus: function () {
        if (this._select) {
            this._select.focus();
        }
    },
    _fill: function () {
        this._select.options.length = 0;
        for (var i = 0; i < this._items.length; i++) {
            this._select.options.add(new Option(this._items[i][this._dataTextField], String(this._items[i][this._dataValueField])));
        }
    },
    initialize: function () {
        Sys.UI.Controls.DropDownEdit.callBaseMethod(this, 'initialize');
        var edit = this;
        var element = this._element;
        if (!element) {
            return;
        }
        var select = this._select = document.createElement('select');
        select.className = 'DropDownEdit';
        element.style.display = 'none';
        element.parentNode.insertBefore(select, element.nextSibling);
        // The label names the list that stands for the input.
        var label = document.getElementById(element.id + '_label');
        element.id = element.id + '_input';
        select.id = element.id.substring(0, element.id.length - 6);
        if (label) {
            label.htmlFor = select.id;
        }
        this._fill();
        this.set_value(this._value !== undefined ? this._value : this._text);
        select.disabled = !this._enabled;
        select.addEventListener('change', function () { edit.raiseEvent('change', { value: edit.get_value() }); });
    }
};
Sys.UI.Controls.DropDownEdit.registerClass('Sys.UI.Controls.DropDownEdit', Sys.UI.Controls.TextEdit);

// ---- CheckBox: true or false ----
Sys.UI.Controls.CheckBox = function (element) {
    Sys.UI.Controls.CheckBox.initializeBase(this, [element]);
};
Sys.UI.Controls.CheckBox.prototype = {
    get_value: function () { return !!(this._element && this._element.checked); },
    set_value: function (value) {
        if (this._element) {
            this._element.checked = value === true || value === 1 || value === '1' || String(value).toLowerCase() === 'true';
        }
    },
    set_checked: function (value) { this.set_value(value); },
    initialize: function () {
        Sys.UI.Controls.CheckBox.callBaseMethod(this, 'initialize');
        var box = this;
        if (this._element) {
            if (this._checked !== undefined) {
                this.set_value(this._checked);
            }
            this._element.addEventListener('click', function () { box.raiseEvent('click', {}); });
            this._element.addEventListener('change', function () { box.raiseEvent('change', { value: box.get_value() }); });
        }
    }
};
Sys.UI.Controls.CheckBox.registerClass('Sys.UI.Controls.CheckBox', Sys.UI.Control);

// ---- Button: a button element; a cancel button (CloseButton) closes the form ----
Sys.UI.Controls.Button = function (element) {
    Sys.UI.Controls.Button.initializeBase(this, [element]);
};
Sys.UI.Controls.Button.prototype = {
    initialize: function () {
        Sys.UI.Controls.Button.callBaseMethod(this, 'initialize');
        var button = this;
        if (this._element) {
            this._element.type = 'button';
            this._element.addEventListener('click', function () {
                if (!button._enabled) {
                    return;
                }
                if (button._cancel && !button.hasHandler('click')) {
                    button._form.close();
                } else {
                    button.raiseEvent('click', {});
                }
            });
        }
    }
};
Sys.UI.Controls.Button.registerClass('Sys.UI.Controls.Button', Sys.UI.Control);

// ---- VerificationCode: the code's image; a click draws a new code ----
Sys.UI.Controls.VerificationCode = function (element) {
    Sys.UI.Controls.VerificationCode.initializeBase(this, [element]);
};
Sys.UI.Controls.VerificationCode.prototype = {
    refresh: function () {
        if (this._element && this._imageSrc) {
            this._element.src = this._imageSrc + '&t=' + new Date().getTime();
        }
    },
    initialize: function () {
        Sys.UI.Controls.VerificationCode.callBaseMethod(this, 'initialize');
        var code = this;
        if (this._element) {
            this._element.addEventListener('click', function () { code.refresh(); });
        }
    }
};
Sys.UI.Controls.VerificationCode.registerClass('Sys.UI.Controls.VerificationCode', Sys.UI.Control);
