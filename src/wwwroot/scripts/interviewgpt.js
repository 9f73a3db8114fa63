// The global interview_gpt functions that SharedFrontend's C# invokes (JSRuntimeExtensions,
// MessageWithInput, DownloadButton). Load it once from the host page:
// <script src="_content/SharedFrontend/scripts/interviewgpt.js"></script>
window.interview_gpt = {
  scrollElementIntoView(selector, alignToTop) {
    document.querySelector(selector)?.scrollIntoView(alignToTop);
  },

  identifyUserForHotjar(userId, userAttributes) {
    window.hj?.('identify', userId, userAttributes ?? {});
  },

  identifyUserForClarity(userId, userAttributes) {
    if (!window.clarity) return;
    window.clarity('identify', userId);
    for (const [key, value] of Object.entries(userAttributes ?? {})) window.clarity('set', key, String(value));
  },

  elementScroll(selector, x, y) {
    document.querySelector(selector)?.scrollTo(x, y);
  },

  setDarkModeOnBodyElement(isDarkMode) {
    document.body.classList.toggle('dark', isDarkMode);
  },

  // Changes the address shown without navigating.
  changeBrowserUrl(url) {
    history.replaceState(history.state, '', url);
  },

  // Shows the first file chosen in the input inside the img element.
  previewImage(inputElement, imageElement) {
    const file = inputElement?.files?.[0];
    if (!file || !imageElement) return;
    if (imageElement.src?.startsWith('blob:')) URL.revokeObjectURL(imageElement.src);
    imageElement.src = URL.createObjectURL(file);
  },

  // The permission's state ("granted", "denied", "prompt"), or null where the browser can't tell.
  async checkPermission({ name }) {
    try {
      return (await navigator.permissions.query({ name })).state;
    } catch {
      return null;
    }
  },

  goBackToPreviousPage() {
    history.back();
  },

  // Adds the space-separated classes to the child matching childSelector of each parent.
  addClassesToElementChild(parentSelector, childSelector, classes) {
    for (const parent of document.querySelectorAll(parentSelector)) {
      parent.querySelector(childSelector)?.classList.add(...classes.split(' ').filter(Boolean));
    }
  },

  // Saves a .NET stream as a download: a Word document when isDocx, else CSV.
  async saveAsFile(fileName, streamRef, isDocx) {
    const type = isDocx
      ? 'application/vnd.openxmlformats-officedocument.wordprocessingml.document'
      : 'text/csv';
    const url = URL.createObjectURL(new Blob([await streamRef.arrayBuffer()], { type }));
    const link = document.createElement('a');
    link.href = url;
    link.download = fileName;
    document.body.appendChild(link);
    link.click();
    link.remove();
    URL.revokeObjectURL(url);
  }
};
