// Galbenia.Web client: the controls whose server tags ask for this file (ToolBar with its buttons,
// PageControl with its tab pages, TreeView, Chart).

// ---- ToolBar and its buttons: a cell each; a click raises the button's click ----
Sys.UI.Controls.ToolBar = function (element) {
    Sys.UI.Controls.ToolBar.initializeBase(this, [element]);
};
Sys.UI.Controls.ToolBar.registerClass('Sys.UI.Controls.ToolBar', Sys.UI.Control);

Sys.UI.Controls.ToolButton = function (element) {
    Sys.UI.Controls.ToolButton.initializeBase(this, [element]);
};
Sys.UI.Controls.ToolButton.prototype = {
    set_enabled: function (value) {
        this._enabled = value !== false;
        if (this._element) {
            this._element.style.opacity = this._enabled ? '' : '0.4';
            this._element.style.cursor = this._enabled ? 'pointer' : 'default';
        }
    },
    get_text: function () { return this._element ? this._element.textContent : ''; },
    set_text: function (value) {
        var cell = this._element && (this._element.querySelector('td td') || this._element);
        if (cell) {
            cell.textContent = value;
        }
    },
    initialize: function () {
        var button = this;
        if (this._element) {
            // The server writes a disabled item as its cell's disabled attribute, not as a property.
            this.set_enabled(this._enabled && this._element.getAttribute('disabled') !== 'true');
            this._element.addEventListener('click', function () {
                if (button._enabled) {
                    button.raiseEvent('click', { param: button._param });
                }
            });
        }
    }
};
Sys.UI.Controls.ToolButton.registerClass('Sys.UI.Controls.ToolButton', Sys.UI.Control);

Sys.UI.Controls.ToolTextButton = function (element) {
    Sys.UI.Controls.ToolTextButton.initializeBase(this, [element]);
};
Sys.UI.Controls.ToolTextButton.registerClass('Sys.UI.Controls.ToolTextButton', Sys.UI.Controls.ToolButton);

// ---- PageControl and TabPage: the tab captions ("<tab id>_button") show their page ----
Sys.UI.Controls.PageControl = function (element) {
    Sys.UI.Controls.PageControl.initializeBase(this, [element]);
    this._tabs = [];
    this._selectedTabIndex = -1;
};
Sys.UI.Controls.PageControl.prototype = {
    _addTab: function (tab) {
        this._tabs.push(tab);
        var control = this;
        var index = this._tabs.length - 1;
        var caption = document.getElementById(tab.get_element().id + '_button');
        if (caption) {
            caption.addEventListener('click', function () { control.set_selectedTabIndex(index); });
        }
        this._show();
    },
    get_selectedTabIndex: function () { return this._selectedTabIndex; },
    set_selectedTabIndex: function (value) {
        var changed = value !== this._selectedTabIndex;
        this._selectedTabIndex = value;
        this._show();
        if (changed && this._tabs.length) {
            this.raiseEvent('selected', { index: value, tab: this._tabs[value] });
        }
    },
    _show: function () {
        for (var i = 0; i < this._tabs.length; i++) {
            var page = this._tabs[i].get_element();
            var selected = i === this._selectedTabIndex;
            page.style.position = selected ? '' : 'absolute';
            page.style.left = selected ? '' : '-10000px';
            page.style.top = selected ? '' : '-10000px';
            var caption = document.getElementById(page.id + '_button');
            if (caption) {
                caption.className = selected ? 'TabTopCaption TabTopCaptionSelected' : 'TabTopCaption';
            }
        }
    }
};
Sys.UI.Controls.PageControl.registerClass('Sys.UI.Controls.PageControl', Sys.UI.Control);
Sys.Component.defineEvents(Sys.UI.Controls.PageControl, ['selected']);

Sys.UI.Controls.TabPage = function (element) {
    Sys.UI.Controls.TabPage.initializeBase(this, [element]);
};
Sys.UI.Controls.TabPage.prototype = {
    get_text: function () {
        var caption = this._element && document.getElementById(this._element.id + '_button');
        return caption ? caption.textContent : '';
    },
    set_text: function (value) {
        var caption = this._element && document.getElementById(this._element.id + '_button');
        if (caption) {
            caption.textContent = value;
        }
    },
    set_visible: function (value) {
        this._visible = value !== false;
        var caption = this._element && document.getElementById(this._element.id + '_button');
        if (caption) {
            caption.style.display = this._visible ? '' : 'none';
        }
    },
    initialize: function () {
        var pageControl = this._form && this._form.getControl(this._pageControlId);
        if (pageControl) {
            pageControl._addTab(this);
        }
    }
};
Sys.UI.Controls.TabPage.registerClass('Sys.UI.Controls.TabPage', Sys.UI.Control);

// ---- TreeView: nodes of {data: {_text, _data} or the node's own data, children} ----
Sys.UI.Controls.TreeView = function (element) {
    Sys.UI.Controls.TreeView.initializeBase(this, [element]);
    this._nodes = [];
    this._selectedNode = null;
};
Sys.UI.Controls.TreeView._node = function (item) {
    var data = item.data || {};
    var node = {
        text: item.text !== undefined ? item.text : data._text !== undefined ? data._text : data.text,
        value: item.value !== undefined ? item.value : data._data !== undefined ? data._data : data.value,
        data: item.data !== undefined ? item.data : item,
        children: []
    };
    var children = item.children || [];
    for (var i = 0; i < children.length; i++) {
        node.children.push(Sys.UI.Controls.TreeView._node(children[i]));
    }
    return node;
};
Sys.UI.Controls.TreeView.prototype = {
    set_nodes: function (items) {
        this._nodes = [];
        for (var i = 0; i < (items || []).length; i++) {
            this._nodes.push(Sys.UI.Controls.TreeView._node(items[i]));
        }
        this._selectedNode = null;
        this._render();
    },
    get_selectedNode: function () { return this._selectedNode; },
    _render: function () {
        if (!this._element) {
            return;
        }
        this._element.innerHTML = '';
        var list = this._list(this._nodes);
        this._element.appendChild(list);
    },
    _list: function (nodes) {
        var tree = this;
        var list = document.createElement('ul');
        list.className = 'TreeNodes';
        nodes.forEach(function (node) {
            var item = document.createElement('li');
            var toggle = document.createElement('span');
            toggle.className = 'TreeToggle';
            toggle.textContent = node.children.length ? '−' : ' ';
            var text = document.createElement('span');
            text.className = 'TreeNodeText';
            text.textContent = node.text;
            item.appendChild(toggle);
            item.appendChild(text);
            var children = null;
            if (node.children.length) {
                children = tree._list(node.children);
                item.appendChild(children);
                toggle.onclick = function () {
                    var open = children.style.display !== 'none';
                    children.style.display = open ? 'none' : '';
                    toggle.textContent = open ? '+' : '−';
                };
            }
            text.onclick = function () {
                var selected = tree._element.querySelector('.TreeNodeSelected');
                if (selected) {
                    selected.className = 'TreeNodeText';
                }
                text.className = 'TreeNodeText TreeNodeSelected';
                tree._selectedNode = node;
                tree.raiseEvent('nodeClick', { node: node });
            };
            text.ondblclick = function () { tree.raiseEvent('nodeDblClick', { node: node }); };
            list.appendChild(item);
        });
        return list;
    },
    initialize: function () {
        this._render();
    }
};
Sys.UI.Controls.TreeView.registerClass('Sys.UI.Controls.TreeView', Sys.UI.Control);
Sys.Component.defineEvents(Sys.UI.Controls.TreeView, ['nodeClick', 'nodeDblClick']);

// ---- Chart: the image that the server draws from the chart's data source ----
Sys.UI.Controls.Chart = function (element) {
    Sys.UI.Controls.Chart.initializeBase(this, [element]);
};
Sys.UI.Controls.Chart.prototype = {
    // Asks the server to draw the chart again (after a new query).
    refresh: function () {
        if (this._element) {
            var src = this._element.src.replace(/&t=\d+$/, '');
            this._element.src = src + '&t=' + new Date().getTime();
        }
    }
};
Sys.UI.Controls.Chart.registerClass('Sys.UI.Controls.Chart', Sys.UI.Control);
