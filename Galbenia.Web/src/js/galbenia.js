// Galbenia.Web client: the type system, the application, the form of a page, $create, the
// validators that pages send and the web service proxy: what the pages that the framework renders
// call (PageTag, ScriptControl and the proxies of /<assembly>/<Class>.ajax/js).

// ---- The type system: namespaces, classes and their bases ----
var Type = Function;

Type.registerNamespace = function (name) {
    var scope = window;
    var parts = name.split('.');
    for (var i = 0; i < parts.length; i++) {
        if (!scope[parts[i]]) {
            scope[parts[i]] = {};
        }
        scope = scope[parts[i]];
    }
    return scope;
};

// The members of each base's prototype that the class does not hold itself are copied into it,
// base first.
Function.prototype._resolveInheritance = function () {
    if (this.__inherited) {
        return;
    }
    this.__inherited = true;
    var base = this.__baseType;
    if (base) {
        base._resolveInheritance();
        for (var name in base.prototype) {
            if (!Object.prototype.hasOwnProperty.call(this.prototype, name)) {
                this.prototype[name] = base.prototype[name];
            }
        }
    }
};

Function.prototype.registerClass = function (typeName, baseType) {
    this.__typeName = typeName;
    this.__baseType = baseType || null;
    this.__inherited = false;
    if (baseType) {
        this._resolveInheritance();
    }
    return this;
};

Function.prototype.initializeBase = function (instance, args) {
    this._resolveInheritance();
    if (this.__baseType) {
        this.__baseType.apply(instance, args || []);
    }
    return instance;
};

Function.prototype.callBaseMethod = function (instance, name, args) {
    return this.__baseType.prototype[name].apply(instance, args || []);
};

Function.createDelegate = function (instance, method) {
    return function () {
        return method.apply(instance, arguments);
    };
};

Type.registerNamespace('Sys.UI.Controls');
Type.registerNamespace('Sys.UI.Validation.Validators');
Type.registerNamespace('Sys.Net');

// ---- Components: an id and named events ----
Sys.Component = function () {
    this._events = {};
    this._id = null;
};
Sys.Component.prototype = {
    get_id: function () { return this._id; },
    set_id: function (value) { this._id = value; },
    addHandler: function (name, handler) {
        (this._events[name] = this._events[name] || []).push(handler);
    },
    removeHandler: function (name, handler) {
        var list = this._events[name] || [];
        var i = list.indexOf(handler);
        if (i >= 0) {
            list.splice(i, 1);
        }
    },
    // Calls each handler of the event as handler(sender, args); the last answer is returned.
    raiseEvent: function (name, args) {
        var list = (this._events[name] || []).slice();
        var answer;
        for (var i = 0; i < list.length; i++) {
            answer = list[i](this, args || {});
        }
        return answer;
    },
    hasHandler: function (name) {
        return !!(this._events[name] && this._events[name].length);
    },
    initialize: function () { }
};
Sys.Component.registerClass('Sys.Component');

// add_<name>/remove_<name> for each event name given.
Sys.Component.defineEvents = function (type, names) {
    for (var i = 0; i < names.length; i++) {
        (function (name) {
            type.prototype['add_' + name] = function (handler) { this.addHandler(name, handler); };
            type.prototype['remove_' + name] = function (handler) { this.removeHandler(name, handler); };
        })(names[i]);
    }
};

// ---- Controls: a component over an element of the page ----
Sys.UI.Control = function (element) {
    Sys.UI.Control.initializeBase(this);
    this._element = element || null;
    this._form = null;
    this._dataField = null;
    this._enabled = true;
    this._visible = true;
    this._label = null;
};
Sys.UI.Control.prototype = {
    get_element: function () { return this._element; },
    get_form: function () { return this._form; },
    set_form: function (value) { this._form = value; },
    get_dataField: function () { return this._dataField; },
    set_dataField: function (value) { this._dataField = value; },
    get_value: function () { return this._element ? this._element.value : null; },
    set_value: function (value) {
        if (this._element) {
            this._element.value = value === null || value === undefined ? '' : value;
        }
    },
    get_text: function () { return this._element ? this._element.textContent : ''; },
    set_text: function (value) {
        if (this._element) {
            this._element.textContent = value === null || value === undefined ? '' : value;
        }
    },
    get_enabled: function () { return this._enabled; },
    set_enabled: function (value) {
        this._enabled = value !== false;
        if (this._element) {
            this._element.disabled = !this._enabled;
        }
    },
    get_visible: function () { return this._visible; },
    set_visible: function (value) {
        this._visible = value !== false;
        var display = this._visible ? '' : 'none';
        if (this._element) {
            this._element.style.display = display;
        }
        var label = this._element && document.getElementById(this._element.id + '_label');
        if (label && label.className === 'ControlLabel') {
            // A label written here stands beside the element.
            label.style.display = display;
        } else if (label) {
            // A layout panel writes the label and the control each in a cell of their own: a VPanel's
            // pair in a row of its own, which goes whole; an HPanel's beside the others in one row.
            var row = label.closest('tr');
            if (row.cells.length <= 2) {
                row.style.display = display;
            } else {
                for (var i = 0; i < row.cells.length; i++) {
                    if (row.cells[i].contains(label) || row.cells[i].contains(this._element)) {
                        row.cells[i].style.display = display;
                    }
                }
            }
        }
    },
    set_readOnly: function (value) {
        if (this._element) {
            this._element.readOnly = !!value;
        }
    },
    focus: function () {
        if (this._element && this._element.focus) {
            this._element.focus();
        }
    },
    // A label that no layout panel rendered is written before the element.
    _writeLabel: function () {
        if (this._label && this._element && !document.getElementById(this._element.id + '_label')) {
            var label = document.createElement('label');
            label.id = this._element.id + '_label';
            label.htmlFor = this._element.id;
            label.className = 'ControlLabel';
            label.textContent = this._label;
            this._element.parentNode.insertBefore(label, this._element);
        }
    },
    initialize: function () {
        this._writeLabel();
        // A control that the server writes hidden (Visible="false") hides its label too.
        if (this._element && this._element.style.display === 'none') {
            this.set_visible(false);
        }
        if (this._element && !this._enabled) {
            this.set_enabled(false);
        }
    }
};
Sys.UI.Control.registerClass('Sys.UI.Control', Sys.Component);
Sys.Component.defineEvents(Sys.UI.Control, ['click', 'change', 'dataBind', 'focus', 'blur', 'enterPress']);

// ---- $create and its kin ----
// Creates the client object of a control: its properties through set_<name> (else kept as
// _<name>), its events, and its place in the form under the ID of the view.
function $create(type, properties, elementId, events, form) {
    var element = elementId ? document.getElementById(elementId) : null;
    var control = new type(element);
    var prefix = form ? '$' + form.get_id() + '$' : null;
    var id = elementId && prefix && elementId.indexOf(prefix) === 0 ? elementId.substring(prefix.length) : elementId;
    control.set_id(id);
    if (form) {
        control.set_form(form);
    }
    for (var name in properties || {}) {
        if (typeof control['set_' + name] === 'function') {
            control['set_' + name](properties[name]);
        } else {
            control['_' + name] = properties[name];
        }
    }
    for (var event in events || {}) {
        if (events[event]) {
            control.addHandler(event, events[event]);
        }
    }
    if (form) {
        form._addControl(control);
    }
    control.initialize();
    return control;
}

// The name of obj's member that is name, also when only its case differs (the data helper writes
// column names in lower case unless a source keeps them); name itself when there is none.
function $member(obj, name) {
    if (!obj || name === null || name === undefined || Object.prototype.hasOwnProperty.call(obj, name)) {
        return name;
    }
    var lower = String(name).toLowerCase();
    for (var key in obj) {
        if (key.toLowerCase() === lower) {
            return key;
        }
    }
    return name;
}

function $createDelegate(instance, method) {
    return function () {
        return instance[method].apply(instance, arguments);
    };
}

// The page's action object (Page ActionType): an instance of the named client class, else a
// plain object.
function $createAction(typeName, id, form) {
    var type = window;
    var parts = typeName.split('.');
    for (var i = 0; i < parts.length && type; i++) {
        type = type[parts[i]];
    }
    var action = typeof type === 'function' ? new type(form) : {};
    action._id = id;
    action._form = form;
    action.initialize = action.initialize || function () { };
    return action;
}

// A validator of a rule that the server sends with the page (a web method checks only the rules
// of its parameters' types), with the properties that the server renders.
function $createValidator(type, properties) {
    var validator = new type();
    for (var name in properties || {}) {
        validator['_' + name] = properties[name];
    }
    return validator;
}

// ---- Validators: those of Galbenia.Web.Validation.Validators that the pages send ----
// check(value) answers whether the value keeps the rule; getMessage(label) is the server's message
// for the field.
Sys.UI.Validation.Validators.NotEmptyValidator = function () {
    this._negated = false;
};
Sys.UI.Validation.Validators.NotEmptyValidator.prototype = {
    // Empty: no value, a text of blanks only or an empty list.
    check: function (value) {
        var empty = value === null || value === undefined
            || (typeof value === 'string' && value.trim().length === 0)
            || (value instanceof Array && value.length === 0);
        return empty === !!this._negated;
    },
    getMessage: function (label) {
        return '“' + label + '”' + (this._negated ? '必须为空' : '不能为空');
    }
};
Sys.UI.Validation.Validators.NotEmptyValidator.registerClass('Sys.UI.Validation.Validators.NotEmptyValidator');

// lowerBoundType as the server's RangeBoundaryType: 0 Ignore (not sent), 1 Inclusive, 2 Exclusive.
// No value keeps the rule.
Sys.UI.Validation.Validators.MinValueValidator = function () {
    this._negated = false;
    this._lowerBound = null;
    this._lowerBoundType = 0;
};
Sys.UI.Validation.Validators.MinValueValidator.prototype = {
    check: function (value) {
        if (value === null || value === undefined || value === '') {
            return true;
        }
        if (typeof this._lowerBound === 'number') {
            value = Number(value);
        }
        var inRange = this._lowerBoundType === 0 || value > this._lowerBound
            || (this._lowerBoundType === 1 && !(value < this._lowerBound));
        return inRange !== !!this._negated;
    },
    getMessage: function (label) {
        return '“' + label + '”' + (this._negated ? '不能大于' : '必须大于')
            + (this._lowerBoundType === 1 ? '等于' : '') + '“' + this._lowerBound + '”';
    }
};
Sys.UI.Validation.Validators.MinValueValidator.registerClass('Sys.UI.Validation.Validators.MinValueValidator');

// ---- The application ----
Sys.Application = (function () {
    var inits = [];
    var initialized = false;
    var settings = {};
    var scriptPath = null;
    var pendingDialog = null;

    function runInits() {
        initialized = true;
        while (inits.length) {
            inits.shift()();
        }
    }

    return {
        initialize: function (value) {
            settings = value || {};
            if (document.readyState === 'loading') {
                document.addEventListener('DOMContentLoaded', runInits);
            } else {
                setTimeout(runInits, 0);
            }
        },
        get_settings: function () { return settings; },
        // After the page has started (a dialog's script), the handler runs at once.
        add_init: function (handler) {
            if (initialized) {
                handler();
            } else {
                inits.push(handler);
            }
        },
        get_scriptPath: function () { return scriptPath; },
        set_scriptPath: function (value) { scriptPath = value; },
        getForm: function (id, isAsync) {
            var form = new Sys.UI.Form(id);
            if (isAsync && pendingDialog) {
                form._dialog = pendingDialog;
                pendingDialog.form = form;
                pendingDialog = null;
            }
            return form;
        },
        _setPendingDialog: function (dialog) { pendingDialog = dialog; }
    };
})();

// ---- The form of a page (or of a dialog) ----
Sys.UI.Form = function (id) {
    Sys.UI.Form.initializeBase(this);
    this._id = id;
    this._controls = {};
    this._list = [];
    this._params = {};
    this._data = null;
    this._service = null;
    this._dialog = null;
    this._validationNodes = {};
};
Sys.UI.Form.prototype = {
    _addControl: function (control) {
        if (control.get_id()) {
            this._controls[control.get_id()] = control;
        }
        this._list.push(control);
    },
    _addChilds: function (ids) {
        this._childIds = ids;
    },
    set_internalId: function (value) { this._internalId = value; },
    set_configId: function (value) { this._configId = value; },
    set_configGUID: function (value) { this._configGUID = value; },
    set_configData: function (value) { this._configData = value; },
    set_allowResize: function (value) { this._allowResize = value; },
    set_minWidth: function (value) { this._minWidth = value; },
    set_minHeight: function (value) { this._minHeight = value; },
    set_rootUrl: function (value) { this._rootUrl = value; },
    set_baseUrl: function (value) { this._baseUrl = value; },
    set_resourcePath: function (value) { this._resourcePath = value; },
    set_helpInfo: function (value) { this._helpInfo = value; },
    set_scriptPath: function (value) { this._scriptPath = value; },
    get_scriptPath: function () { return this._scriptPath || Sys.Application.get_scriptPath(); },
    set_closeButton: function (value) { this._closeButton = value; },
    get_params: function () { return this._params; },
    set_params: function (value) { this._params = value || {}; },
    get_pageParams: function () {
        var value = this._params.pageParams;
        return typeof value === 'string' && value ? JSON.parse(value) : value || {};
    },
    get_service: function () { return this._service; },
    setValidationNode: function (name, node) { this._validationNodes[name] = [node]; },
    addValidationNode: function (name, node) {
        (this._validationNodes[name] = this._validationNodes[name] || []).push(node);
    },
    // A node is {"<member>": [validators], childNodes: [nodes]}: its validators check that member
    // of the value (the value itself for ""), its child nodes the members of that. The first field
    // that breaks a rule is named to the user (its label) and false is answered.
    validate: function (data) {
        data = data || this.getData();
        for (var name in this._validationNodes) {
            var nodes = this._validationNodes[name];
            for (var i = 0; i < nodes.length; i++) {
                var broken = this._checkNode(nodes[i], data);
                if (broken) {
                    var control = broken.control;
                    var focus = function () { if (control) { control.focus(); } };
                    if (window.$common) {
                        $common.alert(broken.message, focus);
                    } else {
                        window.alert(broken.message);
                        focus();
                    }
                    return false;
                }
            }
        }
        return true;
    },
    // The first broken rule of the node: the control of its field and the message; null when none.
    _checkNode: function (node, value) {
        var tag = '';
        for (var key in node) {
            if (key !== 'childNodes') {
                tag = key;
            }
        }
        if (tag) {
            value = value !== null && typeof value === 'object' ? value[$member(value, tag)] : undefined;
        }
        var validators = node[tag] || [];
        for (var i = 0; i < validators.length; i++) {
            if (!validators[i].check(value)) {
                var control = null;
                for (var j = 0; j < this._list.length && !control; j++) {
                    var field = this._list[j].get_dataField && this._list[j].get_dataField();
                    if (field && String(field).toLowerCase() === tag.toLowerCase()) {
                        control = this._list[j];
                    }
                }
                return { control: control, message: validators[i].getMessage(control && control._label || tag) };
            }
        }
        var childNodes = node.childNodes || [];
        for (var k = 0; k < childNodes.length; k++) {
            var broken = this._checkNode(childNodes[k], value);
            if (broken) {
                return broken;
            }
        }
        return null;
    },
    // The page's proxy as the form hands it out: a call that sends an object (the form's data, whole
    // or picked into an object of its own) sends nothing unless the form's data, with the members
    // that the call sends in place of its own, keeps the form's rules.
    _checkedService: function (service) {
        var form = this;
        var checked = Object.create(service);
        checked._invoke = function (path, methodName, useGet, params) {
            var data = null;
            for (var name in params || {}) {
                var value = params[name];
                if (value !== null && typeof value === 'object' && !(value instanceof Array) && !(value instanceof Date)) {
                    data = data || form.getData();
                    for (var key in value) {
                        data[$member(data, key)] = value[key];
                    }
                }
            }
            return data && !form.validate(data) ? null : service._invoke.apply(this, arguments);
        };
        return checked;
    },
    doInit: function (service) {
        this._service = service ? this._checkedService(service) : null;
        this.raiseEvent('init', {});
        var form = this;
        setTimeout(function () { form.raiseEvent('loaded', {}); }, 0);
    },
    getControl: function (id) {
        return this._controls[id] || null;
    },
    // The bound object with the value of each control that has a DataField.
    getData: function () {
        var data = {};
        for (var name in this._data || {}) {
            data[name] = this._data[name];
        }
        for (var i = 0; i < this._list.length; i++) {
            var control = this._list[i];
            var field = control.get_dataField && control.get_dataField();
            if (field && control.get_value) {
                delete data[$member(data, field)];
                data[field] = control.get_value();
            }
        }
        return data;
    },
    // The page's DataSource arrives as script text (dates as new Date(...)); a view may bind an object.
    dataBind: function (data) {
        if (typeof data === 'string') {
            data = new Function('return (' + data + ');')();
        }
        this._data = data || {};
        for (var i = 0; i < this._list.length; i++) {
            var control = this._list[i];
            var field = $member(this._data, control.get_dataField && control.get_dataField());
            if (field && Object.prototype.hasOwnProperty.call(this._data, field)) {
                control.set_value(this._data[field]);
                control.raiseEvent('dataBind', { value: this._data[field] });
            }
        }
    },
    focusActiveControl: function (id) {
        var control = id ? this.getControl(id) : null;
        if (control) {
            control.focus();
        }
    },
    openDialog: function (url, pageParams, onClose) {
        Sys.Net.PageRequestEx.openDialog(this, url, pageParams, onClose);
    },
    // A dialog hands its result to its opener; a page goes back.
    close: function (result) {
        this.raiseEvent('close', { result: result });
        if (this._dialog) {
            this._dialog.close(result);
        } else if (window.opener) {
            window.close();
        } else if (window.parent !== window && window.frameElement) {
            window.frameElement.src = 'about:blank';
        } else {
            history.back();
        }
    },
    openPage: function (url, pageParams, frameId) {
        var address = Sys.Net.PageRequestEx.pageUrl(url, pageParams);
        var frame = frameId ? document.getElementById('$' + this._id + '$' + frameId) : null;
        if (frame) {
            frame.src = address;
        } else {
            window.location.href = address;
        }
    }
};
Sys.UI.Form.registerClass('Sys.UI.Form', Sys.Component);
// The server adds form events with a second argument (true); it is not needed here.
Sys.Component.defineEvents(Sys.UI.Form, ['init', 'loaded', 'active', 'deactive', 'close', 'change', 'resize']);

// ---- Web methods ----
// The error of a call: the server's {Message, StackTrace, ExceptionType} (header jsonerror).
Sys.Net.WebServiceError = function (message, statusCode, stackTrace, exceptionType) {
    this._message = message;
    this._statusCode = statusCode;
    this._stackTrace = stackTrace;
    this._exceptionType = exceptionType;
};
Sys.Net.WebServiceError.prototype = {
    get_message: function () { return this._message; },
    get_statusCode: function () { return this._statusCode; },
    get_stackTrace: function () { return this._stackTrace; },
    get_exceptionType: function () { return this._exceptionType; },
    toString: function () { return this._message; }
};
Sys.Net.WebServiceError.registerClass('Sys.Net.WebServiceError');

Sys.Net.WebServiceProxy = function () {
    this._path = null;
    this._timeout = 0;
};
Sys.Net.WebServiceProxy.prototype = {
    get_path: function () { return this._path; },
    set_path: function (value) { this._path = value; },
    // POST <path>/<method> with the named arguments as JSON; the answer is the method's value as
    // script text (dates as new Date(ms)), or the error object with the header jsonerror. The
    // synchronous form (a proxy's Name_Sync) returns the value and throws the error.
    _invoke: function (path, methodName, useGet, params, onSuccess, onFailure, userContext, sync) {
        var request = new XMLHttpRequest();
        request.open('POST', path + '/' + methodName, !sync);
        request.setRequestHeader('Content-Type', 'application/json; charset=utf-8');
        var timeout = this._timeout || Sys.Application.get_settings().defaultWebRequestTimeout || 0;
        if (timeout && !sync) {
            request.timeout = timeout;
        }
        var answer = function () {
            var value = null;
            var text = request.responseText;
            try {
                value = text ? new Function('return (' + text + ');')() : null;
            } catch (e) {
                value = text;
            }
            if (request.getResponseHeader('jsonerror') === 'true' || request.status >= 400) {
                var message = value && value.Message ? value.Message : request.status + ' ' + request.statusText;
                return { error: new Sys.Net.WebServiceError(message, request.status, value && value.StackTrace, value && value.ExceptionType) };
            }
            return { value: value };
        };
        if (sync) {
            request.send(JSON.stringify(params || {}, Sys.Net.WebServiceProxy._dateReplacer));
            var result = answer();
            if (result.error) {
                throw result.error;
            }
            return result.value;
        }
        request.onload = function () {
            var result = answer();
            if (result.error) {
                Sys.Net.WebServiceProxy._fail(onFailure, result.error, userContext, methodName);
            } else if (onSuccess) {
                onSuccess(result.value, userContext, methodName);
            }
        };
        request.onerror = request.ontimeout = function () {
            Sys.Net.WebServiceProxy._fail(onFailure, new Sys.Net.WebServiceError(
                '服务器没有响应：' + methodName, 0, null, null), userContext, methodName);
        };
        request.send(JSON.stringify(params || {}, Sys.Net.WebServiceProxy._dateReplacer));
        return request;
    }
};
Sys.Net.WebServiceProxy.registerClass('Sys.Net.WebServiceProxy');

// Dates travel as the text of their local date and time, which the server reads into a DateTime.
Sys.Net.WebServiceProxy._dateReplacer = function (key, value) {
    var raw = this[key];
    if (raw instanceof Date) {
        var pad = function (n) { return (n < 10 ? '0' : '') + n; };
        return raw.getFullYear() + '-' + pad(raw.getMonth() + 1) + '-' + pad(raw.getDate()) + ' '
            + pad(raw.getHours()) + ':' + pad(raw.getMinutes()) + ':' + pad(raw.getSeconds());
    }
    return value;
};

Sys.Net.WebServiceProxy._fail = function (onFailure, error, userContext, methodName) {
    if (onFailure) {
        onFailure(error, userContext, methodName);
    } else if (window.$common) {
        $common.alert(error.get_message());
    }
};

Sys.Net.WebServiceProxy.formatWebServiceFailedServerError = function (message) {
    return message;
};
