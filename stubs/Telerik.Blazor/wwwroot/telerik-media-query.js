// Stand-in for Telerik UI for Blazor's media query script: reports matchMedia changes to TelerikMediaQuery.
window.telerikMediaQuery = {
    listeners: {},
    observe: function (id, media, dotNetReference) {
        const query = window.matchMedia(media);
        const listener = e => dotNetReference.invokeMethodAsync('Changed', e.matches);
        query.addEventListener('change', listener);
        this.listeners[id] = () => query.removeEventListener('change', listener);
        return query.matches;
    },
    dispose: function (id) {
        this.listeners[id]?.();
        delete this.listeners[id];
    }
};
