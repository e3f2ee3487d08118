// Stand-in for PSC.Blazor.Components.BrowserDetect's script: reads the user agent, screen, time zone and graphics of this browser.
window.browserDetect = {
    getBrowserInfo: function () {
        const ua = navigator.userAgent;
        const find = (list) => list.map(([name, re]) => [name, ua.match(re)]).find(([, m]) => m) || [undefined, null];
        const [browserName, browserMatch] = find([
            ['Edge', /Edg(?:e|A|iOS)?\/([\d.]+)/], ['Opera', /OPR\/([\d.]+)/], ['Firefox', /(?:Firefox|FxiOS)\/([\d.]+)/],
            ['Chrome', /(?:Chrome|CriOS)\/([\d.]+)/], ['Safari', /Version\/([\d.]+).*Safari/]]);
        const [osName, osMatch] = find([
            ['Windows', /Windows NT ([\d.]+)/], ['Android', /Android ([\d.]+)/], ['iOS', /OS ([\d_]+) like Mac OS X/],
            ['Mac OS', /Mac OS X ([\d_.]+)/], ['Chrome OS', /CrOS \S+ ([\d.]+)/], ['Linux', /Linux()/]]);
        const [engineName, engineMatch] = find([
            ['Blink', /Chrome\/([\d.]+)/], ['Gecko', /rv:([\d.]+).*Gecko/], ['WebKit', /AppleWebKit\/([\d.]+)/]]);
        const isIPad = /iPad/.test(ua) || (navigator.platform === 'MacIntel' && navigator.maxTouchPoints > 1);
        const isIPhone = /iPhone/.test(ua);
        const isAndroid = /Android/.test(ua);
        const isTablet = isIPad || (isAndroid && !/Mobile/.test(ua));
        const isMobile = !isTablet && (isIPhone || /Mobi/.test(ua));
        let gpuVendor, gpuRenderer;
        try {
            const gl = document.createElement('canvas').getContext('webgl');
            const ext = gl && gl.getExtension('WEBGL_debug_renderer_info');
            gpuVendor = gl ? gl.getParameter(ext ? ext.UNMASKED_VENDOR_WEBGL : gl.VENDOR) : undefined;
            gpuRenderer = gl ? gl.getParameter(ext ? ext.UNMASKED_RENDERER_WEBGL : gl.RENDERER) : undefined;
        } catch { }
        const browserVersion = browserMatch ? browserMatch[1] : undefined;
        return {
            userAgent: ua,
            browserName: browserName,
            browserVersion: browserVersion,
            browserMajor: browserVersion ? browserVersion.split('.')[0] : undefined,
            engineName: engineName,
            engineVersion: engineMatch ? engineMatch[1] : undefined,
            osName: osName,
            osVersion: osMatch && osMatch[1] ? osMatch[1].replace(/_/g, '.') : undefined,
            cpuArchitect: navigator.userAgentData?.platform || navigator.platform,
            deviceType: isTablet ? 'tablet' : isMobile ? 'mobile' : 'desktop',
            deviceVendor: isIPad || isIPhone ? 'Apple' : undefined,
            deviceModel: isIPad ? 'iPad' : isIPhone ? 'iPhone' : undefined,
            gpuVendor: gpuVendor,
            gpuRenderer: gpuRenderer,
            screenResolution: `${screen.width}x${screen.height}`,
            timeZone: Intl.DateTimeFormat().resolvedOptions().timeZone,
            isAndroid: isAndroid,
            isDesktop: !isMobile && !isTablet,
            isMobile: isMobile,
            isTablet: isTablet,
            isIPad: isIPad,
            isIPadPro: isIPad && Math.max(screen.width, screen.height) >= 1366,
            isIPhone: isIPhone
        };
    }
};
