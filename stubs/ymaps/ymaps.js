// Stand-in for the maps API (ymaps), which cannot be reached here. It holds only the members the app's script calls:
// a plain pannable, zoomable box with markers and clicks, a geocoder that computes from its input, and geolocation.
// A real deployment loads the maps provider's script in its place (see README).
(function () {
    // Region centres; the Russian name is the one the geocoder writes (as the back end spells it).
    const regions = [
        { ru: "Ташкент", names: ["ташкент", "toshkent", "tashkent"], center: [41.3111, 69.2797] },
        { ru: "Самарканд", names: ["самарканд", "samarqand", "samarkand"], center: [39.6542, 66.9597] },
        { ru: "Бухара", names: ["бухара", "buxoro", "bukhara"], center: [39.7747, 64.4286] },
        { ru: "Андижан", names: ["андижан", "andijon", "andijan"], center: [40.7821, 72.3442] },
        { ru: "Наманган", names: ["наманган", "namangan"], center: [40.9983, 71.6726] },
        { ru: "Фергана", names: ["фергана", "farg'ona", "fergana"], center: [40.3894, 71.7876] }
    ];
    const km = (a, b) => Math.hypot(a[0] - b[0], (a[1] - b[1]) * Math.cos(a[0] * Math.PI / 180)) * 111;
    const nearest = point => regions.reduce((best, r) => km(point, r.center) < km(point, best.center) ? r : best);

    function geoObject(name, region, coords, line) {
        return {
            geometry: { getCoordinates: () => coords.slice() },
            properties: { get: key => key === "name" ? name : undefined },
            getAddressLine: () => line ?? `Узбекистан, ${region.ru}, ${name}`,
            getAdministrativeAreas: () => [region.ru]
        };
    }
    function collection(items) {
        return { each: fn => items.forEach(fn), get: i => items[i], getLength: () => items.length };
    }

    // Reverse: the nearest region centre names the point. Forward: the typed text becomes places in the region asked for.
    function geocode(request, options) {
        const count = (options && options.results) || 10;
        if (Array.isArray(request)) {
            const region = nearest(request);
            const label = `${request[0].toFixed(5)}, ${request[1].toFixed(5)}`;
            return Promise.resolve({ geoObjects: collection([geoObject(label, region, request)]) });
        }
        const parts = String(request).split(",").map(s => s.trim()).filter(s => s && s.toLowerCase() !== "узбекистан");
        const at = parts.findIndex(p => regions.some(r => r.names.includes(p.toLowerCase())));
        const region = at >= 0 ? regions.find(r => r.names.includes(parts[at].toLowerCase())) : regions[0];
        const text = parts.filter((_, i) => i !== at).join(", ");
        if (!text) return Promise.resolve({ geoObjects: collection([geoObject(region.ru, region, region.center, `Узбекистан, ${region.ru}`)]) });
        let h = 0;
        for (const c of text) h = (h * 31 + c.charCodeAt(0)) >>> 0;
        const items = [];
        for (let i = 0; i < Math.min(count, 3); i++) {
            const coords = [region.center[0] + ((h >> (i * 4)) % 200 - 100) / 4000, region.center[1] + ((h >> (i * 5 + 2)) % 200 - 100) / 3000];
            items.push(geoObject(i === 0 ? text : `${text}, ${i + 1}`, region, coords));
        }
        return Promise.resolve({ geoObjects: collection(items) });
    }

    function Events() {
        const handlers = {};
        return {
            add(type, fn) { (handlers[type] = handlers[type] || []).push(fn); return this; },
            fire(type, data) { (handlers[type] || []).forEach(fn => fn({ get: key => data[key] })); }
        };
    }

    function Placemark(coords, properties) {
        this.coords = coords.slice();
        this.properties = properties || {};
        this.events = Events();
        this.geometry = { setCoordinates: c => { this.coords = c.slice(); this.map && this.map.draw(); }, getCoordinates: () => this.coords.slice() };
    }

    // The box: a point's pixel offset from the centre is its distance in degrees times 2^zoom.
    function Map(container, state) {
        const el = typeof container === "string" ? document.getElementById(container) : container;
        this.el = el;
        this.center = state.center.slice();
        this.zoom = state.zoom ?? 10;
        this.objects = [];
        this.events = Events();
        el.classList.add("ymaps-stub");
        this.layer = document.createElement("div");
        this.layer.className = "ymaps-stub-layer";
        el.appendChild(this.layer);
        const map = this;
        this.geoObjects = {
            add(o) { o.map = map; map.objects.push(o); map.draw(); return this; },
            remove(o) { map.objects = map.objects.filter(x => x !== o); map.draw(); return this; },
            removeAll() { map.objects = []; map.draw(); return this; }
        };
        this.container = { fitToViewport: () => map.draw(), getElement: () => el };
        let drag = null;
        el.addEventListener("mousedown", e => { if (e.target.classList.contains("ymaps-stub-mark")) return; drag = { x: e.clientX, y: e.clientY, center: map.center.slice(), moved: false }; });
        el.addEventListener("mousemove", e => {
            if (!drag) return;
            const dx = e.clientX - drag.x, dy = e.clientY - drag.y;
            if (Math.abs(dx) + Math.abs(dy) > 3) drag.moved = true;
            const s = map.scale();
            map.center = [drag.center[0] + dy / s, drag.center[1] - dx / s];
            map.draw();
        });
        el.addEventListener("mouseup", e => {
            if (drag && drag.moved) map.events.fire("actionend", {});
            else if (e.target === el || e.target === map.layer) map.events.fire("click", { coords: map.toCoords(e) });
            drag = null;
        });
        el.addEventListener("wheel", e => { e.preventDefault(); map.setZoom(map.zoom + (e.deltaY < 0 ? 1 : -1)); }, { passive: false });
        if (window.ResizeObserver) new ResizeObserver(() => map.draw()).observe(el);
        this.draw();
    }
    Map.prototype.scale = function () { return Math.pow(2, this.zoom) / 10; };
    Map.prototype.toCoords = function (e) {
        const r = this.el.getBoundingClientRect(), s = this.scale();
        return [this.center[0] - (e.clientY - r.top - r.height / 2) / s, this.center[1] + (e.clientX - r.left - r.width / 2) / s];
    };
    Map.prototype.draw = function () {
        const w = this.el.clientWidth, h = this.el.clientHeight, s = this.scale();
        this.layer.innerHTML = "";
        for (const o of this.objects) {
            const mark = document.createElement("div");
            mark.className = "ymaps-stub-mark";
            mark.title = o.properties.hintContent || "";
            mark.style.left = (w / 2 + (o.coords[1] - this.center[1]) * s) + "px";
            mark.style.top = (h / 2 - (o.coords[0] - this.center[0]) * s) + "px";
            mark.addEventListener("mouseup", e => e.stopPropagation());
            mark.addEventListener("click", e => {
                e.stopPropagation();
                if (o.properties.balloonContent) this.balloon(o);
                o.events.fire("click", {});
            });
            this.layer.appendChild(mark);
        }
    };
    Map.prototype.balloon = function (o) {
        let b = this.el.querySelector(".ymaps-stub-balloon");
        if (!b) { b = document.createElement("div"); b.className = "ymaps-stub-balloon"; this.el.appendChild(b); }
        b.innerHTML = o.properties.balloonContent;
    };
    Map.prototype.setCenter = function (c, zoom) { this.center = c.slice(); if (zoom != null) this.zoom = zoom; this.draw(); this.events.fire("actionend", {}); };
    Map.prototype.getCenter = function () { return this.center.slice(); };
    Map.prototype.setZoom = function (z) { this.zoom = Math.max(3, Math.min(19, z)); this.draw(); this.events.fire("actionend", {}); };
    Map.prototype.getZoom = function () { return this.zoom; };

    // Geolocation answers from the browser's position, and fails at once when it has none.
    const geolocation = {
        get() {
            return new Promise((resolve, reject) => {
                if (!navigator.geolocation) return reject(new Error("no geolocation"));
                navigator.geolocation.getCurrentPosition(
                    p => resolve({ geoObjects: { position: [p.coords.latitude, p.coords.longitude] } }),
                    reject, { timeout: 3000, maximumAge: 600000 });
            });
        }
    };

    window.ymaps = { ready: fn => { fn(); return Promise.resolve(); }, Map, Placemark, geocode, geolocation };
})();
