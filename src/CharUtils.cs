/*
 * Folds single characters to plain ASCII look-alikes, and pairs brackets and quotes with their
 * partners. A static constructor fills one shared dictionary from fixed code-point keys to ASCII
 * characters before any member runs. ToRoman reads that dictionary and returns the input unchanged
 * when no key matches. ComplementaryBracket maps each of four bracket pairs in both directions,
 * and ComplementaryChar builds on it by adding quote characters that map to themselves. Every
 * method handles one char at a time, and the bracket and quote methods use '\0' as the "no
 * partner" result.
 */
using System.Collections.Generic;

namespace branelor
{
    /// <summary>
    /// Holds only static members. The lookup table is built once, during type initialization, and
    /// nothing in the class writes to it afterward, so every later call only reads it.
    /// </summary>
    public class CharUtils
    {
        /// <summary>
        /// Keys are code points cast to char, and values are the single ASCII characters they fold
        /// to. Only initializeRomanLetterDictionary writes to it, and only while the type is being
        /// initialized.
        /// </summary>
        private static Dictionary<char, char> romanLetterDic;

        /// <summary>
        /// Runs once, before the first use of any CharUtils member. The dictionary must be
        /// allocated before the fill method runs, which is why the allocation comes first. If any
        /// Add throws here, the type fails to initialize, and every later use of the class throws
        /// TypeInitializationException.
        /// </summary>
        static CharUtils()
        {
            // 100 is only the starting capacity. The fill method adds 399 entries, so the
            // dictionary grows several times while it is being filled.
            romanLetterDic = new Dictionary<char, char>(100);
            initializeRomanLetterDictionary();
        }

        /// <summary>
        /// Adds every mapping with Dictionary.Add, which throws ArgumentException on a repeated
        /// key. A new entry must therefore use a code point not listed anywhere in this method, not
        /// just nearby. The entries are mostly in ascending key order, but a few come first out of
        /// order, so the whole list has to be checked before adding one.
        /// </summary>
        private static void initializeRomanLetterDictionary()
        {
            // These first six keys lie outside the ascending run that follows. This is why 0x178,
            // 0x17D and 0x17E are missing from their numeric place near 0x177 and 0x179, and
            // adding them again there would throw.
            romanLetterDic.Add((char)0x20AC, 'E');
            romanLetterDic.Add((char)0x192, 'f');
            romanLetterDic.Add((char)0x17D, 'Z');
            romanLetterDic.Add((char)0x17E, 'z');
            romanLetterDic.Add((char)0x178, 'Y');
            romanLetterDic.Add((char)0xB5, 'u');
            // From 0xC0 to 0xFD the keys run upward with gaps: 0xC6, 0xD7, 0xD8, 0xDE, 0xE6, 0xF0,
            // 0xF7, 0xF8, 0xFE and 0xFF have no entry, so ToRoman returns them unchanged. In this
            // run, keys below 0xE0 map to uppercase results and keys from 0xE0 upward map to
            // lowercase.
            romanLetterDic.Add((char)0xC0, 'A');
            romanLetterDic.Add((char)0xC1, 'A');
            romanLetterDic.Add((char)0xC2, 'A');
            romanLetterDic.Add((char)0xC3, 'A');
            romanLetterDic.Add((char)0xC4, 'A');
            romanLetterDic.Add((char)0xC5, 'A');
            romanLetterDic.Add((char)0xC7, 'C');
            romanLetterDic.Add((char)0xC8, 'E');
            romanLetterDic.Add((char)0xC9, 'E');
            romanLetterDic.Add((char)0xCA, 'E');
            romanLetterDic.Add((char)0xCB, 'E');
            romanLetterDic.Add((char)0xCC, 'I');
            romanLetterDic.Add((char)0xCD, 'I');
            romanLetterDic.Add((char)0xCE, 'I');
            romanLetterDic.Add((char)0xCF, 'I');
            romanLetterDic.Add((char)0xD0, 'D');
            romanLetterDic.Add((char)0xD1, 'N');
            romanLetterDic.Add((char)0xD2, 'O');
            romanLetterDic.Add((char)0xD3, 'O');
            romanLetterDic.Add((char)0xD4, 'O');
            romanLetterDic.Add((char)0xD5, 'O');
            romanLetterDic.Add((char)0xD6, 'O');
            romanLetterDic.Add((char)0xD9, 'U');
            romanLetterDic.Add((char)0xDA, 'U');
            romanLetterDic.Add((char)0xDB, 'U');
            romanLetterDic.Add((char)0xDC, 'U');
            romanLetterDic.Add((char)0xDD, 'Y');
            romanLetterDic.Add((char)0xDF, 'B');
            romanLetterDic.Add((char)0xE0, 'a');
            romanLetterDic.Add((char)0xE1, 'a');
            romanLetterDic.Add((char)0xE2, 'a');
            romanLetterDic.Add((char)0xE3, 'a');
            romanLetterDic.Add((char)0xE4, 'a');
            romanLetterDic.Add((char)0xE5, 'a');
            romanLetterDic.Add((char)0xE7, 'c');
            romanLetterDic.Add((char)0xE8, 'e');
            romanLetterDic.Add((char)0xE9, 'e');
            romanLetterDic.Add((char)0xEA, 'e');
            romanLetterDic.Add((char)0xEB, 'e');
            romanLetterDic.Add((char)0xEC, 'i');
            romanLetterDic.Add((char)0xED, 'i');
            romanLetterDic.Add((char)0xEE, 'i');
            romanLetterDic.Add((char)0xEF, 'i');
            romanLetterDic.Add((char)0xF1, 'n');
            romanLetterDic.Add((char)0xF2, 'o');
            romanLetterDic.Add((char)0xF3, 'o');
            romanLetterDic.Add((char)0xF4, 'o');
            romanLetterDic.Add((char)0xF5, 'o');
            romanLetterDic.Add((char)0xF6, 'o');
            romanLetterDic.Add((char)0xF9, 'u');
            romanLetterDic.Add((char)0xFA, 'u');
            romanLetterDic.Add((char)0xFB, 'u');
            romanLetterDic.Add((char)0xFC, 'u');
            romanLetterDic.Add((char)0xFD, 'y');
            // From 0x100 to 0x137 the keys mostly come in pairs: the even code point maps to an
            // uppercase letter and the following odd one to the same letter in lowercase, e.g.
            // 0x100 gives 'A' and 0x101 gives 'a'. 0x130 stands alone, and 0x131 to 0x133 have no
            // entry.
            romanLetterDic.Add((char)0x100, 'A');
            romanLetterDic.Add((char)0x101, 'a');
            romanLetterDic.Add((char)0x102, 'A');
            romanLetterDic.Add((char)0x103, 'a');
            romanLetterDic.Add((char)0x104, 'A');
            romanLetterDic.Add((char)0x105, 'a');
            romanLetterDic.Add((char)0x106, 'C');
            romanLetterDic.Add((char)0x107, 'c');
            romanLetterDic.Add((char)0x108, 'C');
            romanLetterDic.Add((char)0x109, 'c');
            romanLetterDic.Add((char)0x10A, 'C');
            romanLetterDic.Add((char)0x10B, 'c');
            romanLetterDic.Add((char)0x10C, 'C');
            romanLetterDic.Add((char)0x10D, 'c');
            romanLetterDic.Add((char)0x10E, 'D');
            romanLetterDic.Add((char)0x10F, 'd');
            romanLetterDic.Add((char)0x110, 'D');
            romanLetterDic.Add((char)0x111, 'd');
            romanLetterDic.Add((char)0x112, 'E');
            romanLetterDic.Add((char)0x113, 'e');
            romanLetterDic.Add((char)0x114, 'E');
            romanLetterDic.Add((char)0x115, 'e');
            romanLetterDic.Add((char)0x116, 'E');
            romanLetterDic.Add((char)0x117, 'e');
            romanLetterDic.Add((char)0x118, 'E');
            romanLetterDic.Add((char)0x119, 'e');
            romanLetterDic.Add((char)0x11A, 'E');
            romanLetterDic.Add((char)0x11B, 'e');
            romanLetterDic.Add((char)0x11C, 'G');
            romanLetterDic.Add((char)0x11D, 'g');
            romanLetterDic.Add((char)0x11E, 'G');
            romanLetterDic.Add((char)0x11F, 'g');
            romanLetterDic.Add((char)0x120, 'G');
            romanLetterDic.Add((char)0x121, 'g');
            romanLetterDic.Add((char)0x122, 'G');
            romanLetterDic.Add((char)0x123, 'g');
            romanLetterDic.Add((char)0x124, 'H');
            romanLetterDic.Add((char)0x125, 'h');
            romanLetterDic.Add((char)0x126, 'H');
            romanLetterDic.Add((char)0x127, 'h');
            romanLetterDic.Add((char)0x128, 'I');
            romanLetterDic.Add((char)0x129, 'i');
            romanLetterDic.Add((char)0x12A, 'I');
            romanLetterDic.Add((char)0x12B, 'i');
            romanLetterDic.Add((char)0x12C, 'I');
            romanLetterDic.Add((char)0x12D, 'i');
            romanLetterDic.Add((char)0x12E, 'I');
            romanLetterDic.Add((char)0x12F, 'i');
            romanLetterDic.Add((char)0x130, 'I');
            romanLetterDic.Add((char)0x134, 'J');
            romanLetterDic.Add((char)0x135, 'j');
            romanLetterDic.Add((char)0x136, 'K');
            romanLetterDic.Add((char)0x137, 'k');
            // From 0x139 to 0x148 the pattern flips: odd keys map to uppercase and even keys to
            // lowercase. 0x138 maps to 'K' and 0x149 to 'n', after which 0x14A returns to the
            // even-uppercase pattern.
            romanLetterDic.Add((char)0x138, 'K');
            romanLetterDic.Add((char)0x139, 'L');
            romanLetterDic.Add((char)0x13A, 'l');
            romanLetterDic.Add((char)0x13B, 'L');
            romanLetterDic.Add((char)0x13C, 'l');
            romanLetterDic.Add((char)0x13D, 'L');
            romanLetterDic.Add((char)0x13E, 'l');
            romanLetterDic.Add((char)0x13F, 'L');
            romanLetterDic.Add((char)0x140, 'l');
            romanLetterDic.Add((char)0x141, 'L');
            romanLetterDic.Add((char)0x142, 'l');
            romanLetterDic.Add((char)0x143, 'N');
            romanLetterDic.Add((char)0x144, 'n');
            romanLetterDic.Add((char)0x145, 'N');
            romanLetterDic.Add((char)0x146, 'n');
            romanLetterDic.Add((char)0x147, 'N');
            romanLetterDic.Add((char)0x148, 'n');
            romanLetterDic.Add((char)0x149, 'n');
            romanLetterDic.Add((char)0x14A, 'N');
            romanLetterDic.Add((char)0x14B, 'n');
            romanLetterDic.Add((char)0x14C, 'O');
            romanLetterDic.Add((char)0x14D, 'o');
            romanLetterDic.Add((char)0x14E, 'O');
            romanLetterDic.Add((char)0x14F, 'o');
            romanLetterDic.Add((char)0x150, 'O');
            romanLetterDic.Add((char)0x151, 'o');
            // 0x152 and 0x153 have no entry, so they pass through ToRoman unchanged.
            romanLetterDic.Add((char)0x154, 'R');
            romanLetterDic.Add((char)0x155, 'r');
            romanLetterDic.Add((char)0x156, 'R');
            romanLetterDic.Add((char)0x157, 'r');
            romanLetterDic.Add((char)0x158, 'R');
            romanLetterDic.Add((char)0x159, 'r');
            romanLetterDic.Add((char)0x15A, 'S');
            romanLetterDic.Add((char)0x15B, 's');
            romanLetterDic.Add((char)0x15C, 'S');
            romanLetterDic.Add((char)0x15D, 's');
            romanLetterDic.Add((char)0x15E, 'S');
            romanLetterDic.Add((char)0x15F, 's');
            romanLetterDic.Add((char)0x160, 'S');
            romanLetterDic.Add((char)0x161, 's');
            romanLetterDic.Add((char)0x162, 'T');
            romanLetterDic.Add((char)0x163, 't');
            romanLetterDic.Add((char)0x164, 'T');
            romanLetterDic.Add((char)0x165, 't');
            romanLetterDic.Add((char)0x166, 'T');
            romanLetterDic.Add((char)0x167, 't');
            romanLetterDic.Add((char)0x168, 'U');
            romanLetterDic.Add((char)0x169, 'u');
            romanLetterDic.Add((char)0x16A, 'U');
            romanLetterDic.Add((char)0x16B, 'u');
            romanLetterDic.Add((char)0x16C, 'U');
            romanLetterDic.Add((char)0x16D, 'u');
            romanLetterDic.Add((char)0x16E, 'U');
            romanLetterDic.Add((char)0x16F, 'u');
            romanLetterDic.Add((char)0x170, 'U');
            romanLetterDic.Add((char)0x171, 'u');
            romanLetterDic.Add((char)0x172, 'U');
            romanLetterDic.Add((char)0x173, 'u');
            romanLetterDic.Add((char)0x174, 'W');
            romanLetterDic.Add((char)0x175, 'w');
            romanLetterDic.Add((char)0x176, 'Y');
            romanLetterDic.Add((char)0x177, 'y');
            // Here odd keys 0x179 and 0x17B map to uppercase, and 0x17A and 0x17C to lowercase.
            // 0x178, 0x17D and 0x17E were already added at the top, which is why they are skipped
            // in this run; 0x17F has no entry at all.
            romanLetterDic.Add((char)0x179, 'Z');
            romanLetterDic.Add((char)0x17A, 'z');
            romanLetterDic.Add((char)0x17B, 'Z');
            romanLetterDic.Add((char)0x17C, 'z');
            // From 0x180 to 0x24F the keys are sparse, with many code points left out. Any code
            // point that is left out comes back from ToRoman as it was passed in.
            romanLetterDic.Add((char)0x180, 'b');
            romanLetterDic.Add((char)0x189, 'D');
            romanLetterDic.Add((char)0x18A, 'D');
            romanLetterDic.Add((char)0x18D, 'd');
            romanLetterDic.Add((char)0x18E, 'E');
            romanLetterDic.Add((char)0x18F, 'e');
            romanLetterDic.Add((char)0x190, 'E');
            romanLetterDic.Add((char)0x191, 'F');
            romanLetterDic.Add((char)0x193, 'G');
            romanLetterDic.Add((char)0x198, 'K');
            romanLetterDic.Add((char)0x199, 'k');
            romanLetterDic.Add((char)0x19A, 'l');
            romanLetterDic.Add((char)0x19D, 'N');
            romanLetterDic.Add((char)0x19E, 'n');
            romanLetterDic.Add((char)0x1A9, 'E');
            romanLetterDic.Add((char)0x1AB, 't');
            romanLetterDic.Add((char)0x1AC, 'T');
            romanLetterDic.Add((char)0x1AD, 't');
            romanLetterDic.Add((char)0x1AE, 'T');
            romanLetterDic.Add((char)0x1AF, 'U');
            romanLetterDic.Add((char)0x1B0, 'u');
            romanLetterDic.Add((char)0x1B3, 'Y');
            romanLetterDic.Add((char)0x1B4, 'y');
            romanLetterDic.Add((char)0x1B5, 'Z');
            romanLetterDic.Add((char)0x1B6, 'z');
            romanLetterDic.Add((char)0x1BF, 'p');
            // From 0x1CD to 0x1DC, each odd key maps to an uppercase result and the next even key
            // to its lowercase form. After 0x1DD, which gives 'e', the pairs from 0x1DE switch
            // back to even keys giving uppercase.
            romanLetterDic.Add((char)0x1CD, 'A');
            romanLetterDic.Add((char)0x1CE, 'a');
            romanLetterDic.Add((char)0x1CF, 'I');
            romanLetterDic.Add((char)0x1D0, 'i');
            romanLetterDic.Add((char)0x1D1, 'O');
            romanLetterDic.Add((char)0x1D2, 'o');
            romanLetterDic.Add((char)0x1D3, 'U');
            romanLetterDic.Add((char)0x1D4, 'u');
            romanLetterDic.Add((char)0x1D5, 'U');
            romanLetterDic.Add((char)0x1D6, 'u');
            romanLetterDic.Add((char)0x1D7, 'U');
            romanLetterDic.Add((char)0x1D8, 'u');
            romanLetterDic.Add((char)0x1D9, 'U');
            romanLetterDic.Add((char)0x1DA, 'u');
            romanLetterDic.Add((char)0x1DB, 'U');
            romanLetterDic.Add((char)0x1DC, 'u');
            romanLetterDic.Add((char)0x1DD, 'e');
            romanLetterDic.Add((char)0x1DE, 'A');
            romanLetterDic.Add((char)0x1DF, 'a');
            romanLetterDic.Add((char)0x1E0, 'A');
            romanLetterDic.Add((char)0x1E1, 'a');
            romanLetterDic.Add((char)0x1E4, 'G');
            romanLetterDic.Add((char)0x1E5, 'g');
            romanLetterDic.Add((char)0x1E6, 'G');
            romanLetterDic.Add((char)0x1E7, 'g');
            romanLetterDic.Add((char)0x1E8, 'K');
            romanLetterDic.Add((char)0x1E9, 'k');
            romanLetterDic.Add((char)0x1F4, 'G');
            romanLetterDic.Add((char)0x1F5, 'g');
            romanLetterDic.Add((char)0x1F7, 'P');
            romanLetterDic.Add((char)0x1F8, 'N');
            romanLetterDic.Add((char)0x1F9, 'n');
            romanLetterDic.Add((char)0x1FA, 'A');
            romanLetterDic.Add((char)0x1FB, 'a');
            romanLetterDic.Add((char)0x200, 'A');
            romanLetterDic.Add((char)0x201, 'a');
            romanLetterDic.Add((char)0x202, 'A');
            romanLetterDic.Add((char)0x203, 'a');
            romanLetterDic.Add((char)0x204, 'E');
            romanLetterDic.Add((char)0x205, 'e');
            romanLetterDic.Add((char)0x206, 'E');
            romanLetterDic.Add((char)0x207, 'e');
            romanLetterDic.Add((char)0x20C, 'O');
            romanLetterDic.Add((char)0x20D, 'o');
            romanLetterDic.Add((char)0x20E, 'O');
            romanLetterDic.Add((char)0x20F, 'o');
            romanLetterDic.Add((char)0x210, 'R');
            romanLetterDic.Add((char)0x211, 'r');
            romanLetterDic.Add((char)0x212, 'R');
            romanLetterDic.Add((char)0x213, 'r');
            romanLetterDic.Add((char)0x214, 'U');
            romanLetterDic.Add((char)0x215, 'u');
            romanLetterDic.Add((char)0x216, 'U');
            romanLetterDic.Add((char)0x217, 'u');
            romanLetterDic.Add((char)0x218, 'S');
            romanLetterDic.Add((char)0x219, 's');
            romanLetterDic.Add((char)0x21A, 'T');
            romanLetterDic.Add((char)0x21B, 't');
            romanLetterDic.Add((char)0x21E, 'H');
            romanLetterDic.Add((char)0x21F, 'h');
            romanLetterDic.Add((char)0x220, 'N');
            romanLetterDic.Add((char)0x226, 'A');
            romanLetterDic.Add((char)0x227, 'a');
            romanLetterDic.Add((char)0x228, 'E');
            romanLetterDic.Add((char)0x229, 'e');
            romanLetterDic.Add((char)0x22A, 'O');
            romanLetterDic.Add((char)0x22B, 'o');
            romanLetterDic.Add((char)0x22C, 'O');
            romanLetterDic.Add((char)0x22D, 'o');
            romanLetterDic.Add((char)0x22E, 'O');
            romanLetterDic.Add((char)0x22F, 'o');
            romanLetterDic.Add((char)0x230, 'O');
            romanLetterDic.Add((char)0x231, 'o');
            romanLetterDic.Add((char)0x232, 'Y');
            romanLetterDic.Add((char)0x233, 'y');
            romanLetterDic.Add((char)0x235, 'n');
            romanLetterDic.Add((char)0x236, 't');
            romanLetterDic.Add((char)0x237, 'j');
            romanLetterDic.Add((char)0x23A, 'A');
            romanLetterDic.Add((char)0x23B, 'C');
            romanLetterDic.Add((char)0x23C, 'c');
            romanLetterDic.Add((char)0x23E, 'T');
            romanLetterDic.Add((char)0x23F, 's');
            romanLetterDic.Add((char)0x243, 'B');
            romanLetterDic.Add((char)0x244, 'A');
            romanLetterDic.Add((char)0x246, 'E');
            romanLetterDic.Add((char)0x247, 'e');
            romanLetterDic.Add((char)0x24C, 'R');
            romanLetterDic.Add((char)0x24D, 'r');
            romanLetterDic.Add((char)0x24E, 'Y');
            romanLetterDic.Add((char)0x24F, 'y');
            // Keys from 0x251 to 0x29D mostly map to lowercase letters. Several map to uppercase
            // instead, such as 0x262, 0x280 and 0x299, and a few map to a digit.
            romanLetterDic.Add((char)0x251, 'a');
            romanLetterDic.Add((char)0x252, 'a');
            romanLetterDic.Add((char)0x253, 'b');
            romanLetterDic.Add((char)0x254, 'c');
            romanLetterDic.Add((char)0x256, 'd');
            romanLetterDic.Add((char)0x257, 'd');
            romanLetterDic.Add((char)0x258, 'e');
            romanLetterDic.Add((char)0x259, 'e');
            romanLetterDic.Add((char)0x25B, 'e');
            // The folded result is not always a letter: 0x25C, 0x25D, 0x292 and 0x293 all map to
            // the digit '3'. Callers cannot assume char.IsLetter holds for a result of ToRoman.
            romanLetterDic.Add((char)0x25C, '3');
            romanLetterDic.Add((char)0x25D, '3');
            romanLetterDic.Add((char)0x25E, 'b');
            romanLetterDic.Add((char)0x260, 'g');
            romanLetterDic.Add((char)0x261, 'g');
            romanLetterDic.Add((char)0x262, 'G');
            romanLetterDic.Add((char)0x266, 'H');
            romanLetterDic.Add((char)0x267, 'h');
            romanLetterDic.Add((char)0x268, 'i');
            romanLetterDic.Add((char)0x271, 'm');
            romanLetterDic.Add((char)0x272, 'n');
            romanLetterDic.Add((char)0x273, 'n');
            romanLetterDic.Add((char)0x274, 'N');
            // Several neighbouring keys can share one result; all seven keys from 0x279 to 0x27F
            // map to 'r'. Because of this, folding cannot be reversed to recover the original
            // character.
            romanLetterDic.Add((char)0x279, 'r');
            romanLetterDic.Add((char)0x27A, 'r');
            romanLetterDic.Add((char)0x27B, 'r');
            romanLetterDic.Add((char)0x27C, 'r');
            romanLetterDic.Add((char)0x27D, 'r');
            romanLetterDic.Add((char)0x27E, 'r');
            romanLetterDic.Add((char)0x27F, 'r');
            romanLetterDic.Add((char)0x280, 'R');
            romanLetterDic.Add((char)0x281, 'R');
            romanLetterDic.Add((char)0x282, 'S');
            romanLetterDic.Add((char)0x28F, 'Y');
            romanLetterDic.Add((char)0x290, 'Z');
            romanLetterDic.Add((char)0x291, 'Z');
            romanLetterDic.Add((char)0x292, '3');
            romanLetterDic.Add((char)0x293, '3');
            romanLetterDic.Add((char)0x299, 'B');
            romanLetterDic.Add((char)0x29B, 'G');
            romanLetterDic.Add((char)0x29C, 'H');
            romanLetterDic.Add((char)0x29D, 'j');
            // In the last run, from 0x386 to 0x3DD, the result case does not follow a steady
            // pattern. Keys 0x386 to 0x3AB all map to uppercase, and the next lines map 0x3AC to
            // 0x3B0 to lowercase. A caller who wants a single case must apply char.ToUpper or
            // char.ToLower after ToRoman.
            romanLetterDic.Add((char)0x386, 'A');
            romanLetterDic.Add((char)0x388, 'E');
            romanLetterDic.Add((char)0x389, 'H');
            romanLetterDic.Add((char)0x38A, 'I');
            romanLetterDic.Add((char)0x38C, 'O');
            romanLetterDic.Add((char)0x38E, 'Y');
            romanLetterDic.Add((char)0x391, 'A');
            romanLetterDic.Add((char)0x392, 'B');
            romanLetterDic.Add((char)0x393, 'R');
            romanLetterDic.Add((char)0x394, 'A');
            romanLetterDic.Add((char)0x395, 'E');
            romanLetterDic.Add((char)0x396, 'Z');
            romanLetterDic.Add((char)0x397, 'H');
            romanLetterDic.Add((char)0x39A, 'K');
            romanLetterDic.Add((char)0x39C, 'M');
            romanLetterDic.Add((char)0x39D, 'N');
            romanLetterDic.Add((char)0x39E, 'E');
            romanLetterDic.Add((char)0x39F, 'O');
            romanLetterDic.Add((char)0x3A0, 'N');
            romanLetterDic.Add((char)0x3A1, 'P');
            romanLetterDic.Add((char)0x3A3, 'E');
            romanLetterDic.Add((char)0x3A4, 'T');
            romanLetterDic.Add((char)0x3A5, 'Y');
            romanLetterDic.Add((char)0x3A7, 'X');
            romanLetterDic.Add((char)0x3A8, 'Y');
            romanLetterDic.Add((char)0x3AA, 'I');
            romanLetterDic.Add((char)0x3AB, 'Y');
            romanLetterDic.Add((char)0x3AC, 'a');
            romanLetterDic.Add((char)0x3AD, 'e');
            romanLetterDic.Add((char)0x3AE, 'n');
            romanLetterDic.Add((char)0x3AF, 'i');
            romanLetterDic.Add((char)0x3B0, 'u');
            // Keys 0x3B1 to 0x3C9 all map to uppercase results, while 0x3CA to 0x3CE after them go
            // back to lowercase.
            romanLetterDic.Add((char)0x3B1, 'A');
            romanLetterDic.Add((char)0x3B2, 'B');
            romanLetterDic.Add((char)0x3B3, 'Y');
            romanLetterDic.Add((char)0x3B4, 'D');
            romanLetterDic.Add((char)0x3B5, 'E');
            romanLetterDic.Add((char)0x3B6, 'Z');
            romanLetterDic.Add((char)0x3B7, 'N');
            romanLetterDic.Add((char)0x3BA, 'K');
            romanLetterDic.Add((char)0x3BB, 'L');
            romanLetterDic.Add((char)0x3BC, 'U');
            romanLetterDic.Add((char)0x3BD, 'V');
            romanLetterDic.Add((char)0x3BE, 'E');
            romanLetterDic.Add((char)0x3C1, 'P');
            romanLetterDic.Add((char)0x3C3, 'O');
            romanLetterDic.Add((char)0x3C4, 'T');
            romanLetterDic.Add((char)0x3C5, 'U');
            romanLetterDic.Add((char)0x3C7, 'X');
            romanLetterDic.Add((char)0x3C9, 'W');
            romanLetterDic.Add((char)0x3CA, 'i');
            romanLetterDic.Add((char)0x3CB, 'u');
            romanLetterDic.Add((char)0x3CC, 'o');
            romanLetterDic.Add((char)0x3CD, 'u');
            romanLetterDic.Add((char)0x3CE, 'w');
            romanLetterDic.Add((char)0x3D0, 'B');
            romanLetterDic.Add((char)0x3D2, 'Y');
            romanLetterDic.Add((char)0x3D3, 'Y');
            romanLetterDic.Add((char)0x3D4, 'Y');
            // The table ends at 0x3DD. Every higher char value except 0x20AC has no key, so
            // ToRoman returns it unchanged.
            romanLetterDic.Add((char)0x3D9, 'O');
            romanLetterDic.Add((char)0x3DC, 'F');
            romanLetterDic.Add((char)0x3DD, 'F');
        }

        /// <summary>
        /// Folds one character by lookup. A char that is a key returns its mapped ASCII character;
        /// anything else comes back as it was, including plain ASCII and '\0'. For example,
        /// (char)0xE9 gives 'e', while 'x' gives 'x'. Because the method works on one char at a
        /// time, a character stored as a surrogate pair arrives as two chars. Neither of them is a
        /// key, so both pass through unchanged.
        /// </summary>
        public static char ToRoman(char ch)
        {
            // TryGetValue does a single hash lookup and leaves cr at its default value when the
            // key is missing. This is why the conditional falls back to ch rather than using cr.
            return romanLetterDic.TryGetValue(ch, out char cr) ? cr : ch;
        }

        /// <summary>
        /// Returns the partner of each of the four ASCII bracket pairs (), [], {} and &lt;&gt;, in
        /// both directions. As a result, applying ComplementaryBracket twice gives back the
        /// original for each of the eight bracket characters.
        /// </summary>
        public static char ComplementaryBracket(char ch)
        {
            switch (ch)
            {
                case '(':
                    return ')';
                case '[':
                    return ']';
                case '{':
                    return '}';
                case '<':
                    return '>';
                case ')':
                    return '(';
                case ']':
                    return '[';
                case '}':
                    return '{';
                case '>':
                    return '<';
                default:
                    // '\0' signals that ch is not a bracket. Because a '\0' input also gives '\0',
                    // that result cannot be told apart from a '\0' input. ComplementaryChar
                    // depends on this exact sentinel value.
                    return '\0';
            }
        }

        /// <summary>
        /// Extends ComplementaryBracket with the double quote and the single quote, each of which
        /// is its own partner. For example, '(' gives ')', '\'' gives '\'', and 'a' gives '\0'.
        /// </summary>
        public static char ComplementaryChar(char ch)
        {
            char cr = ComplementaryBracket(ch);
            // The bracket check comes first, and its '\0' result is what sends non-brackets on to
            // the quote test. If ComplementaryBracket ever used a different sentinel, this
            // comparison would have to change to match it.
            if (cr != '\0')
                return cr;
            else if (ch == '\"' || ch == '\'')
                return ch;
            // Any other character has no partner, and that includes '\0' itself.
            return '\0';
        }
    }
}
