// Records a spoken answer for SpeechToText (Components/Speech/SpeechToText.razor.cs). It listens to the
// microphone, calls DetectedSpeech when speech starts, counts the silence after speech down through
// UpdateCountdown(n, true) and, with auto-submit on, calls SubmitRecordedData when it reaches 0; after a long
// wait with no speech it calls AutoPauseRecording. The data carries the audio bytes (base64, as .NET reads a
// byte[]), their MIME type and the transcript: the browser's speech recognition on the local path, the
// cloud speech service's REST API with the token otherwise.

const SPEECH_LEVEL = 0.02;          // RMS level above which the input counts as speech
const SILENCE_SECONDS = 3;          // the countdown after speech stops
const NO_SPEECH_PAUSE_MS = 30000;   // how long to wait for speech before pausing
const LEVEL_CHECK_MS = 100;

export function createAudioRecorder(dotNetRef) {
  let options = {};
  let stream = null;
  let mediaRecorder = null;
  let chunks = [];
  let mimeType = '';
  let audioContext = null;
  let levelTimer = null;
  let noSpeechTimer = null;
  let recognition = null;
  let localTranscript = '';
  let speaking = false;
  let heardSpeech = false;
  let silentSince = 0;
  let countdown = null;            // the last number handed to UpdateCountdown
  let submitted = false;
  let stopped = null;                // resolves when the recorder has handed over its last chunk

  function startRecognition() {
    const Recognition = window.SpeechRecognition || window.webkitSpeechRecognition;
    if (!Recognition) return;
    recognition = new Recognition();
    recognition.continuous = true;
    recognition.interimResults = false;
    recognition.lang = navigator.language || 'en-US';
    recognition.onresult = event => {
      for (let i = event.resultIndex; i < event.results.length; i++)
        if (event.results[i].isFinal) localTranscript += event.results[i][0].transcript.trim() + ' ';
    };
    recognition.onerror = event => console.warn('Speech recognition stopped:', event.error);
    try { recognition.start(); } catch (error) { console.warn('Speech recognition could not start:', error); }
  }

  function checkLevel(analyser, samples) {
    analyser.getFloatTimeDomainData(samples);
    const level = Math.sqrt(samples.reduce((sum, s) => sum + s * s, 0) / samples.length);
    const now = Date.now();
    if (level > SPEECH_LEVEL) {
      silentSince = 0;
      countdown = null;
      if (!speaking) {
        speaking = heardSpeech = true;
        clearTimeout(noSpeechTimer);
        dotNetRef.invokeMethodAsync('DetectedSpeech');
      }
      return;
    }
    if (!heardSpeech) return;
    speaking = false;
    silentSince ||= now;
    const left = Math.max(0, SILENCE_SECONDS - Math.floor((now - silentSince) / 1000));
    if (left === countdown) return;
    countdown = left;
    dotNetRef.invokeMethodAsync('UpdateCountdown', left, true);
    if (left === 0 && options.autoStop) submit();
  }

  async function stopListening() {
    clearInterval(levelTimer);
    clearTimeout(noSpeechTimer);
    levelTimer = noSpeechTimer = null;
    if (mediaRecorder?.state === 'recording') mediaRecorder.stop();
    stream?.getTracks().forEach(track => track.stop());
    stream = null;
    try { recognition?.stop(); } catch { /* already stopped */ }
    recognition = null;
    await audioContext?.close().catch(() => {});
    audioContext = null;
    await stopped;
  }

  function toBase64(bytes) {
    let binary = '';
    for (let i = 0; i < bytes.length; i += 0x8000) binary += String.fromCharCode(...bytes.subarray(i, i + 0x8000));
    return btoa(binary);
  }

  // 16 kHz mono 16-bit PCM WAV, a format the cloud service's short-audio REST API takes.
  async function toWav(blob) {
    const context = new OfflineAudioContext(1, 1, 16000);
    const decoded = await context.decodeAudioData(await blob.arrayBuffer());
    const rendering = new OfflineAudioContext(1, Math.ceil(decoded.duration * 16000), 16000);
    const source = rendering.createBufferSource();
    source.buffer = decoded;
    source.connect(rendering.destination);
    source.start();
    const pcm = (await rendering.startRendering()).getChannelData(0);
    const view = new DataView(new ArrayBuffer(44 + pcm.length * 2));
    const text = (offset, value) => [...value].forEach((c, i) => view.setUint8(offset + i, c.charCodeAt(0)));
    text(0, 'RIFF'); view.setUint32(4, 36 + pcm.length * 2, true); text(8, 'WAVE');
    text(12, 'fmt '); view.setUint32(16, 16, true); view.setUint16(20, 1, true); view.setUint16(22, 1, true);
    view.setUint32(24, 16000, true); view.setUint32(28, 32000, true); view.setUint16(32, 2, true); view.setUint16(34, 16, true);
    text(36, 'data'); view.setUint32(40, pcm.length * 2, true);
    pcm.forEach((s, i) => view.setInt16(44 + i * 2, Math.max(-1, Math.min(1, s)) * 0x7fff, true));
    return new Blob([view], { type: 'audio/wav' });
  }

  async function cloudTranscript(blob) {
    if (!options.authToken || !options.region || blob.size === 0) return '';
    try {
      const language = navigator.language || 'en-US';
      const response = await fetch(`https://${options.region}.stt.speech.microsoft.com/speech/recognition/conversation/cognitiveservices/v1?language=${language}`, {
        method: 'POST',
        headers: { Authorization: `Bearer ${options.authToken}`, 'Content-Type': 'audio/wav; codecs=audio/pcm; samplerate=16000' },
        body: await toWav(blob)
      });
      if (!response.ok) throw new Error(`speech recognition answered ${response.status}`);
      return (await response.json()).DisplayText ?? '';
    } catch (error) {
      console.warn('Could not transcribe the answer:', error);
      return '';
    }
  }

  async function recordingData() {
    await stopListening();
    const blob = new Blob(chunks, { type: mimeType });
    return {
      audio: toBase64(new Uint8Array(await blob.arrayBuffer())),
      mimeType,
      localTranscript: localTranscript.trim(),
      azureTranscript: options.useLocalSpeechService ? '' : await cloudTranscript(blob)
    };
  }

  async function submit() {
    if (submitted) return;
    submitted = true;
    await dotNetRef.invokeMethodAsync('SubmitRecordedData', await recordingData());
  }

  return {
    async startRecording(startOptions) {
      await stopListening();
      options = { ...startOptions };
      chunks = [];
      mimeType = '';
      localTranscript = '';
      speaking = heardSpeech = submitted = false;
      silentSince = 0;
      countdown = null;

      stream = await navigator.mediaDevices.getUserMedia({ audio: true });
      mediaRecorder = new MediaRecorder(stream);
      mediaRecorder.ondataavailable = event => {
        if (event.data.size === 0) return;
        chunks.push(event.data);
        mimeType ||= event.data.type || mediaRecorder.mimeType;
      };
      stopped = new Promise(resolve => mediaRecorder.addEventListener('stop', resolve, { once: true }));
      mediaRecorder.start(250);

      audioContext = new AudioContext();
      const analyser = audioContext.createAnalyser();
      analyser.fftSize = 2048;
      audioContext.createMediaStreamSource(stream).connect(analyser);
      const samples = new Float32Array(analyser.fftSize);
      levelTimer = setInterval(() => checkLevel(analyser, samples), LEVEL_CHECK_MS);
      noSpeechTimer = setTimeout(() => dotNetRef.invokeMethodAsync('AutoPauseRecording'), NO_SPEECH_PAUSE_MS);

      if (options.useLocalSpeechService) startRecognition();
    },

    autoSubmitToggled({ autoSubmit }) {
      options.autoStop = autoSubmit;
      if (autoSubmit && heardSpeech && countdown === 0) submit();
    },

    // Stops listening and hands over what was recorded, with its transcript.
    getRecordingData() {
      return recordingData();
    },

    // Stops listening; what was recorded so far stays until the next recording starts.
    async resetRecorder() {
      await stopListening();
    },

    async replayAudio() {
      const data = await recordingData();
      await new Audio(URL.createObjectURL(new Blob(chunks, { type: mimeType }))).play();
      return data;
    }
  };
}
