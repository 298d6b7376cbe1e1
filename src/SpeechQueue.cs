/*
 * Holds queued utterances in a list used first-in, first-out: new entries go to the end, and the
 * head is read with GetSpeech and removed with Delete. Separately, GetNoVoiceSpeech and SetVoice
 * match synthesized audio to entries by scanning for the first one whose SpeechVoice is still
 * null, so audio has to be supplied in queue order. Every accessor returns null, or does nothing,
 * on an empty queue.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class SpeechQueue {
        /// <summary>
        /// Pitch, Range, Rate and Volume start at -1 when no value is given.
        /// </summary>
        public class Speech {
                public Speech(string content, string type) {
                        Content = content;
                        Type = type;
                        Pitch = -1f;
                        Range = -1f;
                        Rate = -1f;
                        Volume = -1f;
                }

                public string Content { get; set; }
                public string Type { get; set; }
                public byte[] SpeechVoice{ get; set; }
                public float Pitch { get; set; }
                public float Range { get; set; }
                public float Rate { get; set; }
                public float Volume { get; set; }
        }


        protected List<Speech> Queue;

        public SpeechQueue() {
                Queue = new List<Speech>();
        }

        public void Add(string content, string type) {
                Speech s = new Speech(content, type);
                Queue.Add(s);
        }

        public void Add(string content, string type, float pitch, float range, float rate, float volume) {
                Speech s = new Speech(content, type);
                s.Pitch = pitch;
                s.Range = range;
                s.Rate = rate;
                s.Volume = volume;
                Queue.Add(s);
        }

        /// <summary>
        /// Removes only the head entry and does nothing when the queue is empty.
        /// </summary>
        public void Delete() {
                if (IsEmpty()) {
                        return;
                }
                Queue.RemoveAt(0);
        }

        public void Clear() {
                Queue.Clear();
        }

        public string GetContent() {
                if (IsEmpty()) {
                        return null;
                }
                return Queue[0].Content;
        }


        public string GetContentType() {
                if (IsEmpty()) {
                        return null;
                }
                return Queue[0].Type;
        }

        public Speech GetSpeech() {
                if (IsEmpty()) {
                        return null;
                }
                return Queue[0];
        }

        /// <summary>
        /// Returns the type of the newest entry, not the head.
        /// </summary>
        public string GetLastType() {
                if (IsEmpty()) {
                        return null;
                }
                return Queue[Queue.Count - 1].Type;
        }

        public int Count() {
                return Queue.Count;
        }

        public bool IsEmpty() {
                if (Queue.Count == 0) {
                        return true;
                }
                return false;
        }

        /// <summary>
        /// Returns the first attached audio in queue order, which need not belong to the head.
        /// </summary>
        public byte[] GetVoice() {
                if (IsEmpty()) {
                        return null;
                }
                foreach (Speech speech in Queue) {
                        if (speech.SpeechVoice != null) {
                                return speech.SpeechVoice;
                        }
                }
                return null;
        }

        /// <summary>
        /// Fills only the first voiceless entry, and if every entry already has audio, the data is
        /// dropped. For example, with a queue of A (with audio), B and C, B receives it.
        /// </summary>
        public void SetVoice(byte[] voice) {
                if (IsEmpty()) {
                        return;
                }
                foreach (Speech speech in Queue) {
                        if (speech.SpeechVoice == null) {
                                speech.SpeechVoice = voice;
                                break;
                        }
                }
        }

        /// <summary>
        /// Uses the same scan as SetVoice, so the entry returned here is the one the next SetVoice
        /// fills, as long as the queue doesn't change in between.
        /// </summary>
        public Speech GetNoVoiceSpeech() {
                if (IsEmpty()) {
                        return null;
                }
                foreach (Speech speech in Queue) {
                        if (speech.SpeechVoice == null) {
                                return speech;
                        }
                }
                return null;
        }

}
