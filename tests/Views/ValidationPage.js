// Runs a page's scripts as a browser would (in order, as one window) over a fake of only what they
// touch: elements by id (value, style, listeners), XMLHttpRequest (records what is sent) and the
// message box. Reads {scripts: [text], values: {ID: value}, click: ID} from stdin; after the page's
// init it types the values into the elements whose ids end with "$ID", clicks the button "$click"
// and prints {sent: ["url body"], messages: [text]}.
const vm = require('vm');
let input = '';
process.stdin.on('data', d => input += d);
process.stdin.on('end', () => {
    const page = JSON.parse(input);
    const elements = {};
    const sent = [];
    const messages = [];
    global.window = global;
    global.document = {
        readyState: 'complete',
        getElementById: id => elements[id] || (elements[id] = {
            id: id, value: '', style: {}, listeners: {}, parentNode: { insertBefore: () => { } }, focus: () => { },
            addEventListener: function (name, handler) { (this.listeners[name] = this.listeners[name] || []).push(handler); }
        })
    };
    global.XMLHttpRequest = function () {
        this.open = (method, url) => this.url = url;
        this.setRequestHeader = () => { };
        this.send = body => sent.push(this.url + ' ' + body);
    };
    for (const script of page.scripts) {
        vm.runInThisContext(script);
    }
    global.$common.alert = message => messages.push(message);
    setTimeout(() => {
        const element = suffix => elements[Object.keys(elements).find(id => id.endsWith('$' + suffix))];
        for (const id in page.values) {
            element(id).value = page.values[id];
        }
        element(page.click).listeners.click.forEach(handler => handler({}));
        console.log(JSON.stringify({ sent: sent, messages: messages }));
    }, 10);
});
