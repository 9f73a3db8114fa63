// Reads interview prompts aloud for AudioPlayer (Components/Speech/AudioPlayer.cs). When a prompt ends,
// endCallback is invoked on dotnetHelper with the audio bytes: non-empty only for speech that was just
// synthesised through the cloud service, which the component then saves. A prompt that can't be spoken
// ends as if it had been, with no audio, so the interview goes on.

const NO_AUDIO = new Uint8Array(0);
// How long local speech may take to start before the prompt counts as unspeakable.
const LOCAL_START_TIMEOUT_MS = 5000;

export function createAudioPlayer({ dotnetHelper, endCallback }) {
  let audio = null;        // the HTMLAudioElement of the current prompt, if it is audio
  let audioUrl = null;
  let lastText = null;     // the text of the current prompt, if the browser speaks it
  let startTimer = null;
  let finished = true;
  let stopped = false;
  let run = 0;             // counts prompts, so that events of a cancelled one are ignored

  async function finish(bytes, ofRun = run) {
    if (ofRun !== run) return;
    clearTimeout(startTimer);
    if (finished || stopped) return;
    finished = true;
    await dotnetHelper.invokeMethodAsync(endCallback, bytes ?? NO_AUDIO);
  }

  function reset() {
    clearTimeout(startTimer);
    window.speechSynthesis?.cancel();
    if (audio) audio.pause();
    if (audioUrl) URL.revokeObjectURL(audioUrl);
    audio = audioUrl = lastText = null;
    run++;
    stopped = false;
    finished = false;
  }

  function speakLocally(text) {
    if (!window.speechSynthesis || !window.SpeechSynthesisUtterance) return finish(NO_AUDIO);
    const thisRun = ++run;
    const utterance = new SpeechSynthesisUtterance(text);
    utterance.onstart = () => clearTimeout(startTimer);
    utterance.onend = () => finish(NO_AUDIO, thisRun);
    utterance.onerror = () => finish(NO_AUDIO, thisRun);
    startTimer = setTimeout(() => { window.speechSynthesis.cancel(); finish(NO_AUDIO, thisRun); }, LOCAL_START_TIMEOUT_MS);
    window.speechSynthesis.speak(utterance);
  }

  // Plays the bytes; on their end the prompt finishes with savedBytes (the bytes to save, or none).
  async function playBytes(bytes, savedBytes, type) {
    audioUrl = URL.createObjectURL(new Blob([bytes], type ? { type } : {}));
    audio = new Audio(audioUrl);
    audio.onended = () => finish(savedBytes);
    audio.onerror = () => finish(NO_AUDIO);
    try {
      await audio.play();
    } catch {
      await finish(NO_AUDIO);
    }
  }

  // Goes on with the current prompt: its audio where it has some, else the text spoken anew.
  function resume() {
    stopped = false;
    if (audio) return audio.play();
    if (lastText) speakLocally(lastText);
  }

  const escapeXml = text => text.replace(/[<>&'"]/g, c => ({ '<': '&lt;', '>': '&gt;', '&': '&amp;', "'": '&apos;', '"': '&quot;' }[c]));

  return {
    play: resume,

    playAudioFromText({ text }) {
      reset();
      lastText = text;
      speakLocally(text);
    },

    // Saved audio of the prompt: played as is, nothing to save again.
    async playAudioFromBlob(data) {
      reset();
      await playBytes(data, NO_AUDIO);
    },

    // Synthesises the prompt with the cloud speech service's REST API and plays it.
    async generateSpeechFromText({ text, authToken, region }) {
      reset();
      try {
        const response = await fetch(`https://${region}.tts.speech.microsoft.com/cognitiveservices/v1`, {
          method: 'POST',
          headers: {
            Authorization: `Bearer ${authToken}`,
            'Content-Type': 'application/ssml+xml',
            'X-Microsoft-OutputFormat': 'audio-24khz-48kbitrate-mono-mp3'
          },
          body: `<speak version="1.0" xml:lang="en-US"><voice name="en-US-JennyNeural">${escapeXml(text)}</voice></speak>`
        });
        if (!response.ok) throw new Error(`speech synthesis answered ${response.status}`);
        const bytes = new Uint8Array(await response.arrayBuffer());
        await playBytes(bytes, bytes, 'audio/mpeg');
      } catch (error) {
        console.warn('Could not synthesise the prompt:', error);
        await finish(NO_AUDIO);
      }
    },

    // Stops without finishing the prompt: resumeAudio or resumeAudioFromBeginning goes on with it.
    stopAudio() {
      stopped = true;
      clearTimeout(startTimer);
      if (audio) audio.pause();
      window.speechSynthesis?.cancel();
    },

    resumeAudio: resume,

    // True when the prompt is here to play again from its start; false when it has to be fetched anew.
    async resumeAudioFromBeginning() {
      stopped = false;
      finished = false;
      if (audio) {
        audio.currentTime = 0;
        await audio.play();
        return true;
      }
      if (lastText) {
        speakLocally(lastText);
        return true;
      }
      return false;
    },

    // Puts a player with controls for the audio into the element with that id.
    initializeAudioPlayerUI({ id, data, format }) {
      const container = document.getElementById(id);
      if (!container) return;
      const player = document.createElement('audio');
      player.controls = true;
      player.src = URL.createObjectURL(new Blob([data], { type: format }));
      container.replaceChildren(player);
    }
  };
}
