// Browser functions of Silver.Blazor; hosts add <script src="_content/Silver.Blazor/silver.js"></script>.
window.silverBlazor = window.silverBlazor || {};

// Byte arrays arrive from .NET as a Uint8Array (or as base64 text from older runtimes).
window.silverBlazor.downloadFileFromByteArray = function (fileName, data) {
    const bytes = typeof data === "string"
        ? Uint8Array.from(atob(data), c => c.charCodeAt(0))
        : data;
    const url = URL.createObjectURL(new Blob([bytes], { type: "application/octet-stream" }));
    const link = document.createElement("a");
    link.href = url;
    link.download = fileName || "download";
    document.body.appendChild(link);
    link.click();
    link.remove();
    URL.revokeObjectURL(url);
};
