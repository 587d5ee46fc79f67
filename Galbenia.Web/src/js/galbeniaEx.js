// Galbenia.Web client: messages ($common) and pages loaded into the page as dialogs
// (Sys.Net.PageRequestEx: a .gspx asked with X-GalbeniaAjax: Delta=true answers a run of
// "length|type|content|" blocks: pageId, pageTitle, html, styleBlock, scriptInclude, scriptBlock,
// activeControl, error, redirect).

// ---- Messages ----
var $common = {
    // A box over the page with the message and its buttons; each button closes it first.
    _box: function (message, buttons) {
        var mask = document.createElement('div');
        mask.className = 'DialogMask';
        var box = document.createElement('div');
        box.className = 'MessageBox';
        var text = document.createElement('div');
        text.className = 'MessageText';
        text.textContent = message === null || message === undefined ? '' : String(message);
        box.appendChild(text);
        var bar = document.createElement('div');
        bar.className = 'MessageButtons';
        buttons.forEach(function (item) {
            var button = document.createElement('button');
            button.className = 'Button';
            button.textContent = item.text;
            button.onclick = function () {
                document.body.removeChild(mask);
                if (item.handler) {
                    item.handler();
                }
            };
            bar.appendChild(button);
        });
        box.appendChild(bar);
        mask.appendChild(box);
        document.body.appendChild(mask);
        bar.firstChild.focus();
    },
    alert: function (message, onOk) {
        var settings = Sys.Application.get_settings();
        $common._box(message, [{ text: settings.okButtonText || '确定', handler: onOk }]);
    },
    confirm: function (message, onYes, onNo) {
        var settings = Sys.Application.get_settings();
        $common._box(message, [{ text: settings.okButtonText || '确定', handler: onYes },
            { text: settings.cancelButtonText || '取消', handler: onNo }]);
    }
};

// ---- Pages as dialogs ----
Sys.Net.PageRequestEx = function (isAsync) {
    this._isAsync = isAsync !== false;
};
Sys.Net.PageRequestEx.prototype = {
    // The blocks of an answer: each type once (scriptInclude as a list).
    _parseReply: function (text) {
        var delta = { scriptIncludes: [] };
        var i = 0;
        while (i < text.length) {
            var bar = text.indexOf('|', i);
            var length = parseInt(text.substring(i, bar), 10);
            var typeEnd = text.indexOf('|', bar + 1);
            var type = text.substring(bar + 1, typeEnd);
            var content = text.substr(typeEnd + 1, length);
            if (type === 'scriptInclude') {
                delta.scriptIncludes.push(content);
            } else {
                delta[type] = content;
            }
            i = typeEnd + 1 + length + 1;
        }
        return delta;
    },
    // Loads the scripts that the page names and is not yet holding, then runs the page's script.
    _doSuccess: function (callback, delta) {
        var includes = delta.scriptIncludes.slice();
        var next = function () {
            var src = includes.shift();
            if (src === undefined) {
                callback(delta);
                return;
            }
            var loaded = Array.prototype.some.call(document.getElementsByTagName('script'), function (s) {
                return s.getAttribute('src') === src;
            });
            if (loaded) {
                next();
                return;
            }
            var script = document.createElement('script');
            script.src = src;
            script.onload = next;
            script.onerror = next;
            document.body.appendChild(script);
        };
        next();
    }
};
Sys.Net.PageRequestEx.registerClass('Sys.Net.PageRequestEx');

// The address of a page of the site with its page params.
Sys.Net.PageRequestEx.pageUrl = function (url, pageParams) {
    var root = typeof __rootURI === 'string' ? __rootURI : '/';
    var address = /^(\/|https?:)/.test(url) ? url : root + url;
    if (pageParams) {
        address += (address.indexOf('?') < 0 ? '?' : '&') + 'pageParams=' + encodeURIComponent(JSON.stringify(pageParams));
    }
    return address;
};

// A dialog: the page's html in a box over the opener, its script run in a scope of its own with
// its form bound to the box; closing it hands the result to onClose.
Sys.Net.PageRequestEx.openDialog = function (opener, url, pageParams, onClose) {
    var request = new XMLHttpRequest();
    request.open('GET', Sys.Net.PageRequestEx.pageUrl(url, pageParams), true);
    request.setRequestHeader('X-GalbeniaAjax', 'Delta=true');
    request.onload = function () {
        var pageRequest = new Sys.Net.PageRequestEx(true);
        var delta = request.status === 200 ? pageRequest._parseReply(request.responseText) : { error: request.status + ' ' + request.statusText };
        if (delta.error) {
            $common.alert(delta.error);
            return;
        }
        if (delta.redirect) {
            window.location.href = delta.redirect;
            return;
        }
        var mask = document.createElement('div');
        mask.className = 'DialogMask';
        var box = document.createElement('div');
        box.className = 'Dialog';
        var caption = document.createElement('div');
        caption.className = 'DialogCaption';
        var title = document.createElement('span');
        title.textContent = delta.pageTitle || '';
        var closer = document.createElement('span');
        closer.className = 'DialogClose';
        closer.textContent = '×';
        caption.appendChild(title);
        caption.appendChild(closer);
        var body = document.createElement('div');
        body.className = 'DialogBody';
        if (delta.styleBlock) {
            var style = document.createElement('style');
            style.textContent = delta.styleBlock;
            body.appendChild(style);
        }
        body.insertAdjacentHTML('beforeend', delta.html || '');
        box.appendChild(caption);
        box.appendChild(body);
        mask.appendChild(box);
        document.body.appendChild(mask);
        var dialog = {
            opener: opener,
            element: box,
            form: null,
            close: function (result) {
                if (mask.parentNode) {
                    mask.parentNode.removeChild(mask);
                    if (onClose) {
                        onClose(result);
                    }
                }
            }
        };
        closer.onclick = function () {
            if (dialog.form) {
                dialog.form.close();
            } else {
                dialog.close();
            }
        };
        pageRequest._doSuccess(function () {
            if (delta.scriptBlock) {
                Sys.Application._setPendingDialog(dialog);
                new Function(delta.scriptBlock)();
                Sys.Application._setPendingDialog(null);
            }
            if (dialog.form && delta.activeControl) {
                dialog.form.focusActiveControl(delta.activeControl);
            }
        }, delta);
    };
    request.onerror = function () {
        $common.alert('服务器没有响应：' + url);
    };
    request.send();
};
