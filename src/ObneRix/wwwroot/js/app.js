// The browser side of the app: the plain DOM helpers and the map functions that the C# code calls by name.
// The maps API (ymaps) is loaded before this file by index.html.
(function () {
    const byId = id => document.getElementById(id);
    const state = { layoutRef: null, ymapsRef: null, pcMap: null, pcPin: null, pcAddress: "", search: 0, mobileRegion: null };

    // A place as the app reads it (Models.Helper.Place); the id is a GUID built from the address and the point,
    // so that the same result keeps its id when a search runs again.
    function toPlace(geoObject) {
        const [lat, lon] = geoObject.geometry.getCoordinates();
        const address = geoObject.getAddressLine();
        let h = 0x811c9dc5;
        for (const c of address + lat + lon) h = Math.imul(h ^ c.charCodeAt(0), 0x01000193) >>> 0;
        const hex = (h.toString(16).padStart(8, "0") + ((h ^ 0x5bd1e995) >>> 0).toString(16).padStart(8, "0")).repeat(2);
        const id = `${hex.slice(0, 8)}-${hex.slice(8, 12)}-4${hex.slice(13, 16)}-8${hex.slice(17, 20)}-${hex.slice(20, 32)}`;
        return { id, name: geoObject.properties.get("name"), address, latitude: lat, longitude: lon, region: geoObject.getAdministrativeAreas()[0] };
    }

    function geocodePlaces(text) {
        return ymaps.geocode(text, { results: 5 }).then(res => {
            const places = [];
            res.geoObjects.each(o => places.push(toPlace(o)));
            return places;
        });
    }

    // Answers only the newest query.
    function search(text, answer) {
        const seq = ++state.search;
        const done = places => { if (seq === state.search) answer(places); };
        ymaps.ready(() => geocodePlaces(text).then(done, () => done([])));
    }

    // A press on a search result or on Confirm keeps the focus in the search box: a blur would fire its change event,
    // whose new search empties the list and the selection before the click lands.
    document.addEventListener("mousedown", e => {
        if (e.target.closest && e.target.closest(".cover-map-items-street-and-branches, #confirmGeoLocationButton, .middle-ordertype, .bottom-ordertype")) e.preventDefault();
    }, true);

    function regionCentre(region) {
        return ymaps.geocode(region || "Ташкент", { results: 1 }).then(res => res.geoObjects.get(0).geometry.getCoordinates());
    }

    function newMap(containerId, center) {
        const el = byId(containerId);
        if (!el) return null;
        el.innerHTML = "";
        const map = new ymaps.Map(el, { center: center || [41.3111, 69.2797], zoom: 12 });
        const zoomIn = byId("zoom-in-button"), zoomOut = byId("zoom-out-button");
        if (zoomIn) zoomIn.onclick = () => map.setZoom(map.getZoom() + 1);
        if (zoomOut) zoomOut.onclick = () => map.setZoom(map.getZoom() - 1);
        return map;
    }

    function addRestaurants(map, restaurants, onClick) {
        (restaurants || []).filter(r => r.latitude != null && r.longitude != null).forEach(r => {
            const mark = new ymaps.Placemark([r.latitude, r.longitude], {
                hintContent: r.name,
                balloonContent: `${r.name}<br>${r.address || ""}<br>${r.startOfWorkingHour || ""}–${r.endOfWorkingHour || ""}`
            });
            if (onClick) mark.events.add("click", () => onClick(r));
            map.geoObjects.add(mark);
        });
    }

    function addBackControl(containerId, ref) {
        const el = byId(containerId);
        if (!el) return;
        const back = document.createElement("button");
        back.className = "map-back-button";
        back.textContent = "←";
        back.onclick = () => ref.invokeMethodAsync("backToOrderChoosePage");
        el.appendChild(back);
    }

    Object.assign(window, {
        getScreenSize: () => ({ width: Math.round(window.innerWidth), height: Math.round(window.innerHeight) }),

        putText(id, text) {
            const el = byId(id);
            if (el) el.textContent = (text && text.value !== undefined ? text.value : text) ?? "";
        },
        putTextInInput(id, value) {
            const el = byId(id);
            if (el) el.value = value ?? "";
        },
        clearInput(id) {
            const el = byId(id);
            if (el) el.value = "";
        },
        setFocus(id) {
            const el = byId(id);
            if (el) el.focus();
        },

        // Phone mask: '0' is a digit slot, other characters are literals; the value is rewritten before Blazor reads it.
        mask(id, pattern) {
            const el = byId(id);
            if (!el || el.dataset.masked) return;
            el.dataset.masked = "1";
            const slots = pattern.split("").filter(c => c === "0").length;
            const format = value => {
                const digits = value.replace(/\D/g, "").slice(0, slots);
                let out = "", d = 0;
                for (const c of pattern) {
                    if (d >= digits.length) break;
                    out += c === "0" ? digits[d++] : c;
                }
                return out;
            };
            el.addEventListener("input", () => { el.value = format(el.value); });
            el.value = format(el.value);
        },

        focusPin() {
            const el = byId("pinInput");
            if (el) el.focus();
        },

        maketoast() {
            const el = document.querySelector(".toast-container");
            if (!el) return;
            el.classList.add("show");
            setTimeout(() => el.classList.remove("show"), 3000);
        },

        blazorGetLocationPermission() {
            if (!navigator.permissions) return "prompt";
            return navigator.permissions.query({ name: "geolocation" }).then(r => r.state, () => "prompt");
        },
        blazorRequestLocationPermission() {
            return new Promise(resolve => {
                if (!navigator.geolocation) return resolve(false);
                const timer = setTimeout(() => resolve(false), 5000);
                navigator.geolocation.getCurrentPosition(
                    () => { clearTimeout(timer); resolve(true); },
                    () => { clearTimeout(timer); resolve(false); },
                    { timeout: 5000 });
            });
        },

        changeCategoryNameMobileWidth() {
            const column = document.querySelector(".main-wrapper-menu-right");
            if (!column) return;
            document.querySelectorAll(".category-name, .top-nav-bar-mobile-bottom").forEach(el => { el.style.width = column.clientWidth + "px"; });
        },

        setHeightCover() {
            const modal = document.querySelector(".modal-map"), list = document.querySelector(".cover-map-items-street-and-branches");
            if (!modal || !list) return;
            const room = modal.getBoundingClientRect().bottom - list.getBoundingClientRect().top - 80;
            if (room > 100) list.style.height = room + "px";
        },

        NoSearchUndefined() {
            const list = document.querySelector(".cover-map-items-street-and-branches");
            if (list) list.scrollTop = 0;
        },

        MobileLayoutDoNetHelper(ref) { state.layoutRef = ref; },
        MobileLayoutDoNetHelperYmaps(ref) { state.ymapsRef = ref; },
        InvokeDotNetMethod(name) { if (state.layoutRef) state.layoutRef.invokeMethodAsync(name, false); },
        invokeMobileLayoutMap(name) {
            if (state.layoutRef) state.layoutRef.invokeMethodAsync(name ?? "mapModalShow", false);
            else Blazor.navigateTo("/ordertype");
        },
        openMapCloseable(flag) {
            if (state.layoutRef) state.layoutRef.invokeMethodAsync("mapModalShow", flag === true);
        },

        // The desktop map modal: delivery places a pin and reverse-geocodes it; pickup shows the branches.
        initYandex(ref, restaurants, isDelivery, firstOpen, selRestaurant, region, lon, lat) {
            ymaps.ready(() => {
                if (!state.pcMap || !document.body.contains(state.pcMap.container.getElement())) {
                    state.pcMap = newMap("yandexMap");
                    if (!state.pcMap) return;
                    state.pcMap.events.add("click", e => {
                        if (!state.pcDelivery) return;
                        const coords = e.get("coords");
                        state.pcPin && state.pcMap.geoObjects.remove(state.pcPin);
                        state.pcPin = new ymaps.Placemark(coords, {});
                        state.pcMap.geoObjects.add(state.pcPin);
                        state.pcRef.invokeMethodAsync("clearDeliveryPointDotNet");
                        ymaps.geocode(coords, { results: 1 }).then(res => {
                            const place = toPlace(res.geoObjects.get(0));
                            state.pcAddress = place.address;
                            state.pcRef.invokeMethodAsync("SearchPlacesCallback", JSON.stringify([place]), true);
                        }, () => state.pcRef.invokeMethodAsync("couldNotFindUserLocationErrorPC"));
                    });
                }
                const map = state.pcMap;
                state.pcRef = ref;
                state.pcDelivery = isDelivery;
                map.geoObjects.removeAll();
                state.pcPin = null;
                if (isDelivery) {
                    if (lon != null && lat != null) {
                        state.pcPin = new ymaps.Placemark([lat, lon], {});
                        map.geoObjects.add(state.pcPin);
                        map.setCenter([lat, lon], 16);
                    } else {
                        regionCentre(region).then(c => map.setCenter(c, 12));
                    }
                } else {
                    addRestaurants(map, restaurants, r => ref.invokeMethodAsync("getSelectedBranchID", r));
                    if (selRestaurant && selRestaurant.latitude != null) map.setCenter([selRestaurant.latitude, selRestaurant.longitude], 15);
                    else regionCentre(region).then(c => map.setCenter(c, 11));
                }
                if (firstOpen) ref.invokeMethodAsync("GetMapInitilizedStatus", true);
                setTimeout(() => map.container.fitToViewport(), 300);
            });
        },

        searchPl(text, ref) {
            search(text, places => ref.invokeMethodAsync("SearchPlacesCallback", JSON.stringify(places), false));
        },

        getAddress() { return state.pcAddress || ""; },

        getUserRegionName(ref) {
            const fail = () => ref.invokeMethodAsync("errorGettingRegion");
            ymaps.ready(() => ymaps.geolocation.get().then(res => {
                const coords = res.geoObjects.position;
                return ymaps.geocode(coords, { results: 1 }).then(r => ref.invokeMethodAsync("successfulGetRegion", r.geoObjects.get(0).getAdministrativeAreas()[0]));
            }).catch(fail));
        },

        searchPlacesMobileInit(ref, regionName) { state.mobileRegion = regionName; },
        searchPlacesMobile(text, ref) {
            search(text, places => ref.invokeMethodAsync("SearchPlacesCallback", JSON.stringify(places)));
        },

        // The mobile delivery map: the point is the map's centre; Confirm hands it to .NET and opens the details form.
        initMobileMap(ref, yourAddress, clarifying, confirm, region) {
            if (!ref) return;
            ymaps.ready(() => regionCentre(region).then(centre => {
                const map = newMap("yandexMapMobile", centre);
                if (!map) return;
                const el = byId("yandexMapMobile");
                addBackControl("yandexMapMobile", ref);
                const panel = document.createElement("div");
                panel.className = "map-address-panel";
                panel.innerHTML = `<span class="map-address-text"></span><button class="red-button map-confirm-button"></button>`;
                el.appendChild(panel);
                const text = panel.querySelector("span"), button = panel.querySelector("button");
                button.textContent = confirm;
                const pin = new ymaps.Placemark(map.getCenter(), {});
                map.geoObjects.add(pin);
                let current = null;
                const resolve = () => {
                    const coords = map.getCenter();
                    pin.geometry.setCoordinates(coords);
                    current = null;
                    text.textContent = clarifying;
                    ymaps.geocode(coords, { results: 1 }).then(res => {
                        const o = res.geoObjects.get(0);
                        current = { address: o.getAddressLine(), lat: coords[0], lon: coords[1], region: o.getAdministrativeAreas()[0] };
                        text.textContent = `${yourAddress}: ${current.address}`;
                    });
                };
                map.events.add("actionend", resolve);
                button.onclick = () => {
                    if (!current) return;
                    const input = byId("addressInputMobile");
                    if (input) input.value = current.address;
                    ref.invokeMethodAsync("getDeliverCords", current.address, current.lat, current.lon, current.region);
                    const modal = byId("locationConfirmModal");
                    if (modal) modal.style.display = "flex";
                };
                resolve();
                ymaps.geolocation.get().then(res => map.setCenter(res.geoObjects.position, 16),
                    () => ref.invokeMethodAsync("couldNotFindUserLocationError"));
            }));
        },

        // The mobile pickup map: a marker click selects the branch and opens its confirm form.
        initMobileMapRestourant(ref, restaurants, institutionLabel, clarifying, confirm, region) {
            ymaps.ready(() => regionCentre(region).then(centre => {
                const map = newMap("yandexMapMobileRestourants", centre);
                if (!map) return;
                addBackControl("yandexMapMobileRestourants", ref);
                addRestaurants(map, restaurants, r => {
                    ref.invokeMethodAsync("getSelectedBranch", r);
                    const address = byId("addressInRestourant"), hours = byId("workHoursInRestourant");
                    if (address) address.textContent = r.address ?? "";
                    if (hours) hours.textContent = `${r.startOfWorkingHour ?? ""}–${r.endOfWorkingHour ?? ""}`;
                    const modal = byId("takeAwayConfirmModal");
                    if (modal) modal.style.display = "flex";
                });
            }));
        },

        initBranchesMap(restaurants, regionName) {
            ymaps.ready(() => regionCentre(regionName).then(centre => {
                const map = newMap("branchesMapDiv", centre);
                if (map) addRestaurants(map, restaurants);
            }));
        }
    });
})();
