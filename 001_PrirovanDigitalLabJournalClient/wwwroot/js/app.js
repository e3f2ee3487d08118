window.printPage = () => window.print();

window.scrollToTop = () => window.scrollTo({ top: 0, behavior: 'smooth' });

window.triggerFileDownload = (fileName, url) => {
    const anchor = document.createElement('a');
    anchor.href = url;
    anchor.download = fileName ?? '';
    document.body.appendChild(anchor);
    anchor.click();
    anchor.remove();
};

window.generateQrCode = async uri => {
    const element = document.getElementById('qrCode');
    if (element) {
        element.innerHTML = await DotNet.invokeMethodAsync('Prirovan.DigitalLabJournal.Client', 'GenerateQrCodeSvg', uri);
    }
};

// Draws the pattern over the nine dots of a PatternLock and reports it as the digits of the dots (1-9) in order.
window.patternLock = {
    setup: (elementId, dotNetReference) => {
        const svg = document.getElementById(elementId);
        if (!svg) {
            return;
        }
        const svgNamespace = 'http://www.w3.org/2000/svg';
        const dots = [...svg.querySelectorAll('.lock-dots circle')];
        const lines = svg.querySelector('.lock-lines');
        const actives = svg.querySelector('.lock-actives');
        const position = dot => [dot.cx.baseVal.value, dot.cy.baseVal.value];
        let pattern = [];
        let drawing = false;

        const dotAt = event => {
            const point = new DOMPoint(event.clientX, event.clientY).matrixTransform(svg.getScreenCTM().inverse());
            return dots.findIndex(dot => Math.hypot(position(dot)[0] - point.x, position(dot)[1] - point.y) < 12);
        };
        const draw = (name, attributes, parent) => {
            const element = document.createElementNS(svgNamespace, name);
            Object.entries(attributes).forEach(([key, value]) => element.setAttribute(key, value));
            parent.appendChild(element);
        };
        const add = index => {
            if (index < 0 || pattern.includes(index + 1)) {
                return;
            }
            const [x, y] = position(dots[index]);
            if (pattern.length) {
                const [x1, y1] = position(dots[pattern[pattern.length - 1] - 1]);
                draw('line', { x1, y1, x2: x, y2: y }, lines);
            }
            draw('circle', { cx: x, cy: y, r: 6 }, actives);
            pattern.push(index + 1);
        };
        const end = () => {
            if (drawing) {
                drawing = false;
                dotNetReference.invokeMethodAsync('OnPatternLockInput', pattern.length ? Number(pattern.join('')) : null);
            }
        };

        svg.addEventListener('pointerdown', event => {
            event.preventDefault();
            drawing = true;
            pattern = [];
            lines.replaceChildren();
            actives.replaceChildren();
            svg.setPointerCapture(event.pointerId);
            add(dotAt(event));
        });
        svg.addEventListener('pointermove', event => drawing && add(dotAt(event)));
        svg.addEventListener('pointerup', end);
        svg.addEventListener('pointercancel', end);
    }
};
