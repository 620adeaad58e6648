/*
 * Opens disk images described by a markup descriptor and serves reads from them. ScanMarkup walks
 * the descriptor text as a byte-level state machine, with ScanAttribute reading name='value'
 * pairs, and hands each token with a numeric kind to a callback. UpdateNodeState builds a Node3
 * tree from those tokens, and ParseMarkup returns the tree only when every element was closed.
 * ReadDiskInfo loads and parses the descriptor, and OpenImageChainChecked picks a snapshot chain
 * from its Shot entries. For each Storage extent it opens one image layer per chain link through
 * OpenStore, which checks the image header and loads its block map, and ReadSectors then serves
 * each byte range from the newest layer whose map holds the block, through ReadBytes, or returns
 * zeros. The tree's names and texts are pointers into the descriptor text buffer, so that buffer
 * must stay allocated while they are used; each Release call frees what is present and then
 * resets.
 */
using Buffers;

namespace App.Bytes {

internal partial class ByteSearch
{
	/// <summary>
	/// Builds an element tree from length bytes of markup and returns its root, a nameless holder
	/// whose children are the top-level elements, or returns null. The Container passes the
	/// currently open element to UpdateNodeState. A tree is returned only when the scan succeeds
	/// and CanRemoveNode finds every element closed; on either failure the whole tree is disposed,
	/// so no partial tree is handed back.
	/// </summary>
	static public Node3 ParseMarkup( BytePointer text, uint length )  {
		Container container = new Container();
		Node3 node = CreateDirectoryNode () ;
		if (node == null) { 
			return null; // cannot create an element object
		}
		// Clears any lists the new node may carry and gives the root an empty name. Its null
		// Parent is what UpdateNodeState uses to reject a closing tag when no element is open.
		ReleaseNodeChildren (node);
		node.Parent = null;
		node.Flags = 0;
		BytePointer empty = BytePointer.FromValue(null);
		node.First.Bytes = empty;
		node.First.ByteLength = 0;		
		container.Version = 0;
		container.Node = node ;
		// A 0 from UpdateNodeState also ends the scan with 0, so a mismatched closing tag lands
		// here as well as a syntax error.
		if (ScanMarkup( text, length, new TokenCallback(UpdateNodeState), Container.Identity(container) ) == 0) { 
			DisposeDirectoryTree (node);
			return null; // parsing error
		}
		// Catches input that ends in text while elements are still open, such as "<a><b></b>".
		// ScanMarkup itself accepts that input because it ends in state 0.
		if (CanRemoveNode (node) == 0) {
			DisposeDirectoryTree (node);
			return null;
		}
		return node; // OK 
	}

	/// <summary>
	/// Tokenizes markup and reports each piece to callback with a kind: 0 text, 1 start-tag name, 2
	/// end of a start tag, 3 self-closing end, 4 closing-tag name, 5 attribute name, 6 attribute
	/// value, 7 instruction target, 8 end of an instruction, 9 comment body. The states are 0 text,
	/// 1 after '&lt;', 2 tag name, 3 inside a start tag, 4 waiting for '&gt;', 5 after "&lt;/", 6
	/// closing name, 7 after "&lt;?", 8 instruction target, 9 inside an instruction and 10 comment
	/// body. Returns 1 on success, or 0 on a syntax error or a callback refusal.
	/// </summary>
	static public byte ScanMarkup( BytePointer text, uint length, TokenCallback callback, object context )  {
		uint tokenLength = 0, consumed = 0, nextLength = 0;
		uint state, pos, start, remaining;
		/* let's start from the start of the buffer */
		state = 0; // the current state
		pos = 0; // current pos in buffer
		start = 0; // starting point of the current token
		// Each pass measures one unit at pos with InvokeMeasure. Markup characters are recognised
		// only when that unit is a single byte, so a longer unit never matches '<', '>' or a
		// quote.
		while ( pos < length ) {
			BytePointer current = BytePointer.Add( ref text, (int)(pos) );
			remaining = length - pos;
			if (InvokeMeasure (current, remaining, ref tokenLength, 2) == 0) { 
				return 0; // PARSE_ERROR; 
			}
			switch( state )  {
			// Text state: start marks where the current text run began, so the run reported on '<'
			// can be empty, as between "><".
			case 0:
				if (tokenLength == 1 && BytePointer.ToHandle(ref current).ReadByte() == 0x3C) { /* '<' */
					NativeString token = new NativeString();
					BytePointer tokenStart;
					tokenStart = BytePointer.Add( ref text, (int)(start));
					token.Bytes = tokenStart;
					token.ByteLength = pos-start;
					// Reports the text before '<' as kind 0, which is how UpdateNodeState gets
					// element text.
					if (callback( 0, token.Bytes, token.ByteLength, context ) == 0) {
						return 0; // ACCEPT_ERROR ;
					}
					state = 1; // change state
					pos += tokenLength;
				} else if (tokenLength == 1 && BytePointer.ToHandle(ref current).ReadByte() == 0x3E) { /* '>' */
					return 0; // PARSE_ERROR;
				} else {
					pos += tokenLength; // advance
				}
				break ;
			case 1:
				if (IsWhitespace( current, tokenLength) !=  0) {
					pos += tokenLength; // advance
				} else if (tokenLength == 1 && BytePointer.ToHandle(ref current).ReadByte() == 0x2F) { /* '/' */
					state = 5; // change state
					pos += tokenLength;
				} else if (tokenLength == 1 && BytePointer.ToHandle(ref current).ReadByte() == 0x3F) { /* '?' */
					state = 7; // change state
					pos += tokenLength;
				} else if (tokenLength == 1 && BytePointer.ToHandle(ref current).ReadByte() == 0x21) { /* '!' */
					pos += tokenLength; // advance!
					current = BytePointer.Add(ref text, (int)pos);
					remaining = length - pos;
					if (InvokeMeasure (current, remaining, ref tokenLength, 2) == 0) {
						return 0; // PARSE_ERROR;
					} else if (tokenLength == 1 && BytePointer.ToHandle(ref current).ReadByte() == 0x2D) { /* '-' */
						pos += tokenLength;
						current = BytePointer.Add( ref text, (int)(pos));
						remaining = length - pos;
						if (InvokeMeasure (current, remaining, ref tokenLength, 2) == 0) { 
							return 0; // PARSE_ERROR
						} else if (tokenLength == 1 && BytePointer.ToHandle(ref current).ReadByte() == 0x2D) { /* '-' */
							state = 10; // change state
							pos += tokenLength;
							start = pos; // starts here
						} else { 
							return 0; // PARSE_ERROR; // woops, just '!-' found 
						}
					} else { 
						return 0; // PARSE_ERROR; // woops, just '!' found 
					}
				} else {
					// A name may not begin with a single-byte '<', '>', quote, apostrophe or '='.
					if (tokenLength == 1) { 
						if ((BytePointer.ToHandle(ref current).ReadByte() == 0x3C) || (BytePointer.ToHandle(ref current).ReadByte() == 0x3E) || 
							(BytePointer.ToHandle(ref current).ReadByte() == 0x27) || (BytePointer.ToHandle(ref current).ReadByte() == 0x22) || 
							(BytePointer.ToHandle(ref current).ReadByte() == 0x3D)) {
							return 0; // PARSE_ERROR;
						}
					}
					state = 2; // change state
					start = pos; // starts here
					pos += tokenLength;
				}
				break ;
			// Tag name: the name ends at whitespace, '>' or '/'. Each of these ends reports kind 1
			// first, so the element exists before its end is reported.
			case 2:
				if (IsWhitespace( current, tokenLength) !=  0) {
					NativeString token = new NativeString();
					BytePointer tokenStart;
					tokenStart = BytePointer.Add( ref text, (int)(start));
					token.Bytes = tokenStart;
					token.ByteLength = pos-start;
					if (callback( 1, token.Bytes, token.ByteLength, context ) == 0) {
						return 0; // ACCEPT_ERROR;
					}
					state = 3; // change state
					pos += tokenLength;
				} else if (tokenLength == 1 && BytePointer.ToHandle(ref current).ReadByte() == 0x3E) { /* '>' */
					NativeString token = new NativeString();
					BytePointer tokenStart;
					tokenStart = BytePointer.Add( ref text, (int)(start) );
					token.Bytes = tokenStart;
					token.ByteLength = pos-start;
					if (callback( 1, token.Bytes, token.ByteLength, context ) == 0) {
						return 0; // ACCEPT_ERROR;
					}
					token.Bytes = current;
					token.ByteLength = 0; // empty value
					if (callback( 2, token.Bytes, token.ByteLength, context ) == 0) {
						return 0; // ACCEPT_ERROR;
					}
					state = 0; // change state
					pos += tokenLength;
					start = pos; // start new token
				} else if (tokenLength == 1 && BytePointer.ToHandle(ref current).ReadByte() == 0x2F) { /* '/' */
					NativeString token;
					token = default(NativeString);
					BytePointer tokenStart;
					tokenStart = BytePointer.Add( ref text, (int)(start));
					token.Bytes = tokenStart;
					token.ByteLength = pos-start;
					if (callback( 1, token.Bytes, token.ByteLength, context ) == 0) {
						return 0; // ACCEPT_ERROR;
					}
					token.Bytes = current;
					token.ByteLength = 0; // empty value
					if (callback( 3, token.Bytes, token.ByteLength, context ) == 0) {
						return 0; // ACCEPT_ERROR;
					}
					state = 4; // change state
					pos += tokenLength;
				} else { 
					if (tokenLength == 1) { 
						if ((BytePointer.ToHandle(ref current).ReadByte() == 0x3C) || (BytePointer.ToHandle(ref current).ReadByte() == 0x27) || 
							(BytePointer.ToHandle(ref current).ReadByte() == 0x22) || (BytePointer.ToHandle(ref current).ReadByte() == 0x3D)) {
							return 0; // PARSE_ERROR;
						}
					}
					pos += tokenLength;
				}
				break ;
			// Between attributes: anything that is not whitespace, '>' or '/' must start an
			// attribute, which ScanAttribute reads up to the end of its quoted value.
			case 3:
				if (IsWhitespace( current, tokenLength) !=  0) {
					pos += tokenLength;
				} else if (tokenLength == 1 && BytePointer.ToHandle(ref current).ReadByte() == 0x3E) { /* '>' */
					NativeString token;
					token = default(NativeString);
					token.Bytes = current;
					token.ByteLength = 0;
					if (callback( 2, token.Bytes, token.ByteLength, context ) == 0) {
						return 0; // ACCEPT_ERROR;
					}
					state = 0; // change state
					pos += tokenLength;
					start = pos; // start new token
				} else if (tokenLength == 1 && BytePointer.ToHandle(ref current).ReadByte() == 0x2F) { /* '/' */
					NativeString token;
					token = default(NativeString);
					token.Bytes = current;
					token.ByteLength = 0;
					if (callback( 3, token.Bytes, token.ByteLength, context ) == 0) {
						return 0; // ACCEPT_ERROR;
					}
					state = 4; // change state
					pos += tokenLength;
				} else  {
					if (tokenLength == 1) { 
						if ((BytePointer.ToHandle(ref current).ReadByte() == 0x3C) || (BytePointer.ToHandle(ref current).ReadByte() == 0x27) || 
							(BytePointer.ToHandle(ref current).ReadByte() == 0x22) || (BytePointer.ToHandle(ref current).ReadByte() == 0x3D)) {
							return 0; // PARSE_ERROR;
						}
					}
					// The attribute scan is bounded by the rest of the whole buffer, and consumed
					// gives the bytes it took, including the closing quote. Example: at "x='1'>"
					// consumed is 5, so pos lands on '>'.
					if (ScanAttribute( current, length-pos, callback, context, ref consumed) == 0) {
						return 0; // syntax error
					}
					pos += consumed;
				}
				break ;
			// Shared end state: after a self-closing '/', a closing-tag name, an instruction's '?'
			// or a comment's "--", only whitespace may come before '>'.
			case 4:
				if (IsWhitespace( current, tokenLength) !=  0) {
					pos += tokenLength;
				} else if (tokenLength == 1 && BytePointer.ToHandle(ref current).ReadByte() == 0x3E) { /* '>' */
					state = 0; // change state
					pos += tokenLength;
					start = pos; // start new token
				} else {  
					return 0; // PARSE_ERROR;
				}
				break ;
			// After "</": leading whitespace is skipped, then the closing name starts.
			case 5:
				if (IsWhitespace( current, tokenLength) !=  0) {
					pos += tokenLength; 
				} else {
					if (tokenLength == 1) { 
						if ((BytePointer.ToHandle(ref current).ReadByte() == 0x2F) || (BytePointer.ToHandle(ref current).ReadByte() == 0x3C) || 
							(BytePointer.ToHandle(ref current).ReadByte() == 0x3E) || (BytePointer.ToHandle(ref current).ReadByte() == 0x27) || 
							(BytePointer.ToHandle(ref current).ReadByte() == 0x22) || (BytePointer.ToHandle(ref current).ReadByte() == 0x3D)) {
							return 0; // PARSE_ERROR;
						}
					}
					state = 6; // change state
					start = pos; // starts here
					pos += tokenLength;
				}
				break ;
			// Closing name: it is reported as kind 4 when whitespace or '>' ends it. After
			// whitespace, state 4 still demands a '>'.
			case 6:
				if (IsWhitespace( current, tokenLength) !=  0) {
					NativeString token = new NativeString();
					BytePointer tokenStart;
					tokenStart = BytePointer.Add( ref text, (int)(start));
					token.Bytes = tokenStart;
					token.ByteLength = pos-start;
					if (callback( 4, token.Bytes, token.ByteLength, context ) == 0) {
						return 0; // ACCEPT_ERROR
					}
					state = 4; // change state
					pos += tokenLength;
				} else if (tokenLength == 1 && BytePointer.ToHandle(ref current).ReadByte() == 0x3E) { /* '>' */
					NativeString token = new NativeString();
					BytePointer tokenStart;
					tokenStart = BytePointer.Add( ref text, (int)(start) );
					token.Bytes = tokenStart;
					token.ByteLength = pos-start;
					if (callback( 4, token.Bytes, token.ByteLength, context ) == 0) {
						return 0; // ACCEPT_ERROR
					}
					state = 0; // change state
					pos += tokenLength;
					start = pos; // start new token
				} else {
					if (tokenLength == 1) { 
						if ((BytePointer.ToHandle(ref current).ReadByte() == 0x2F) || (BytePointer.ToHandle(ref current).ReadByte() == 0x3C) || 
							(BytePointer.ToHandle(ref current).ReadByte() == 0x27) || (BytePointer.ToHandle(ref current).ReadByte() == 0x22) ||
							(BytePointer.ToHandle(ref current).ReadByte() == 0x3D)) {
							return 0; // PARSE_ERROR;
						}
					}
					pos += tokenLength;
				}
				break ;
			// After "<?": the instruction target starts at the first non-blank byte and may not
			// begin with a markup character.
			case 7:
				if (IsWhitespace( current, tokenLength) !=  0) {
					pos += tokenLength; 
				} else {
					if (tokenLength == 1) { 
						if ((BytePointer.ToHandle(ref current).ReadByte() == 0x3F) || (BytePointer.ToHandle(ref current).ReadByte() == 0x2F) || 
							(BytePointer.ToHandle(ref current).ReadByte() == 0x3C) || (BytePointer.ToHandle(ref current).ReadByte() == 0x3E) || 
							(BytePointer.ToHandle(ref current).ReadByte() == 0x27) || (BytePointer.ToHandle(ref current).ReadByte() == 0x22) ||
							(BytePointer.ToHandle(ref current).ReadByte() == 0x3D)) {
							return 0; // PARSE_ERROR;
						}
					}
					state = 8; // change state
					start = pos; // starts here
					pos += tokenLength;
				}
				break ;
			// Instruction target: whitespace reports it as kind 7 and moves on to its
			// pseudo-attributes. A '?' right after the target ends the instruction with an empty
			// kind 8.
			case 8:
				if (IsWhitespace( current, tokenLength) !=  0) {
					NativeString token = new NativeString();
					BytePointer tokenStart;
					tokenStart = BytePointer.Add( ref text, (int)(start));
					token.Bytes = tokenStart;
					token.ByteLength = pos-start;
					if (callback( 7, token.Bytes, token.ByteLength, context ) == 0) {
						return 0; // ACCEPT_ERROR
					}
					state = 9; // change state
					pos += tokenLength;
				} else if (tokenLength == 1 && BytePointer.ToHandle(ref current).ReadByte() == 0x3F) { /* '?' */
					NativeString token;
					token = default(NativeString);
					token.Bytes = current;
					token.ByteLength = 0;
					if (callback( 8, token.Bytes, token.ByteLength, context ) == 0) {
						return 0; // ACCEPT_ERROR
					}
					state = 4; // change state
					pos += tokenLength;
				} else {
					if (tokenLength == 1) { 
						if ((BytePointer.ToHandle(ref current).ReadByte() == 0x2F) || (BytePointer.ToHandle(ref current).ReadByte() == 0x3C) || 
							(BytePointer.ToHandle(ref current).ReadByte() == 0x3E) || (BytePointer.ToHandle(ref current).ReadByte() == 0x27) || 
							(BytePointer.ToHandle(ref current).ReadByte() == 0x22) || (BytePointer.ToHandle(ref current).ReadByte() == 0x3D)) {
							return 0; // PARSE_ERROR;
						}
					}
					pos += tokenLength;
				}
				break ;
			// Inside an instruction: pseudo-attributes are read like tag attributes, and '?' ends
			// the instruction. start still marks the target name, so the kind 8 token here runs
			// from the target up to the '?'.
			case 9:
				if (IsWhitespace( current, tokenLength) !=  0) {
					pos += tokenLength;
				} else if (tokenLength == 1 && BytePointer.ToHandle(ref current).ReadByte() == 0x3F) { /* '?' */
					NativeString token = new NativeString();
					BytePointer tokenStart;
					tokenStart = BytePointer.Add( ref text, (int)(start));
					token.Bytes = tokenStart;
					token.ByteLength = pos-start;
					if (callback( 8, token.Bytes, token.ByteLength, context ) == 0) {
						return 0; // ACCEPT_ERROR
					}
					state = 4; // change state
					pos += tokenLength;
				} else {
					if (tokenLength == 1) { 
						if ((BytePointer.ToHandle(ref current).ReadByte() == 0x2F) || (BytePointer.ToHandle(ref current).ReadByte() == 0x3C) || 
							(BytePointer.ToHandle(ref current).ReadByte() == 0x3E) || (BytePointer.ToHandle(ref current).ReadByte() == 0x27) || 
							(BytePointer.ToHandle(ref current).ReadByte() == 0x22) || (BytePointer.ToHandle(ref current).ReadByte() == 0x3D)) {
							return 0; // PARSE_ERROR;
						}
					}
					if (ScanAttribute( current, length-pos, callback, context, ref consumed) == 0) {
						return 0; // syntax error
					}
					pos += consumed;
				}
				break ;
			// Comment body: it runs until "--". A '-' followed by anything else skips both units,
			// so "a-b" passes, while "a--b" ends the comment and then fails in state 4 because 'b'
			// is not '>'.
			case 10:
				if (tokenLength == 1 && BytePointer.ToHandle(ref current).ReadByte() == 0x2D) { /* '-' */
					BytePointer next;
					uint nextPos;
					uint nextRemaining;
					nextPos = pos+tokenLength;
					next = BytePointer.Add(ref text, (int)(nextPos));
					nextRemaining = length-nextPos;
					if (InvokeMeasure (next, nextRemaining, ref nextLength, 2) == 0) { 
						return 0; // PARSE_ERROR
					} else if ( nextLength == 1 && BytePointer.ToHandle(ref next).ReadByte() == 0x2D) { /* '-' */
						NativeString token = new NativeString();
						BytePointer tokenStart;
						tokenStart = BytePointer.Add( ref text, (int)(start));
						token.Bytes = tokenStart;
						token.ByteLength = pos-start;
						if (callback( 9, token.Bytes, token.ByteLength, context ) == 0) {
							return 0; // ACCEPT_ERROR
						}
						state = 4; // change state
						pos += tokenLength + nextLength;
					} else {
						pos += tokenLength + nextLength;
					}
				} else { 
					pos += tokenLength;
				}
				break ;
			default:
				return 0; // PARSE_ERROR
			}
		} 
		
		// Only ending in text counts as complete; the trailing text, possibly empty, is reported
		// as a final kind 0. Ending inside any tag, instruction or comment returns 0 below.
		if (state == 0) {
			NativeString token = new NativeString();
			BytePointer tokenStart;
			tokenStart = BytePointer.Add( ref text, (int)(start));
			token.Bytes = tokenStart;
			token.ByteLength = pos-start;
			if (callback( 0, token.Bytes, token.ByteLength, context ) == 0) {
				return 0; // ACCEPT_ERROR ;
			}
			return 1; // ACCEPT
		}
		return 0; // PARSE_ERROR     
	}
	
	
	/// <summary>
	/// Reads one attribute or pseudo-attribute of the form name = quoted value, starting at text,
	/// which the caller has already seen is neither whitespace nor a markup character. Its states
	/// reuse the numbers 7 to 11 on their own: 7 name, 8 after the name, 9 before the value, 10
	/// double-quoted value and 11 single-quoted value. On success it reports kinds 5 and 6, stores
	/// in consumed the bytes up to and including the closing quote, and returns 1. Otherwise it
	/// returns 0 and leaves consumed as it was.
	/// </summary>
	static public byte ScanAttribute( BytePointer text, uint length, TokenCallback callback, object context, ref uint consumed )  {
		uint tokenLength = 0;
		uint state, pos, start;
		/* let's start from the start of the buffer */
		state = 7; // the current state
		pos = 0; // current pos in buffer
		start = 0; // starting point of the attribute name
		while (pos < length)  {
			uint remaining;
			BytePointer current = BytePointer.Add( ref text, (int)(pos) );
			remaining = length-pos;
			if (InvokeMeasure (current, remaining, ref tokenLength, 2) == 0) { 
				return 0; // PARSE_ERROR; 
			}

			switch( state )  {
			case 7: 
				if (IsWhitespace( current, tokenLength) !=  0) {
					NativeString token = new NativeString();
					BytePointer tokenStart;
					tokenStart = BytePointer.Add( ref text, (int)(start));
					token.Bytes = tokenStart;
					token.ByteLength = pos-start;
					if (callback( 5, token.Bytes, token.ByteLength, context ) == 0) {
						return 0; // ACCEPT_ERROR
					}
					state = 8; // change state
					pos += tokenLength;
				} else if (tokenLength == 1 && BytePointer.ToHandle(ref current).ReadByte() == 0x3D) { /* '=' */
					NativeString token = new NativeString();
					BytePointer tokenStart;
					tokenStart = BytePointer.Add( ref text, (int)(start) );
					token.Bytes = tokenStart;
					token.ByteLength = pos-start;
					if (callback( 5, token.Bytes, token.ByteLength, context ) == 0) {
						return 0; // ACCEPT_ERROR
					}
					state = 9; // change state
					pos += tokenLength;
				} else {
					// '=' is handled above, so here only slashes, angle brackets and quotes are
					// refused inside a name.
					if (tokenLength == 1) { 
						if ((BytePointer.ToHandle(ref current).ReadByte() == 0x2F) || (BytePointer.ToHandle(ref current).ReadByte() == 0x3C) || 
							(BytePointer.ToHandle(ref current).ReadByte() == 0x3E) || (BytePointer.ToHandle(ref current).ReadByte() == 0x27) || 
							(BytePointer.ToHandle(ref current).ReadByte() == 0x22)) {
							return 0; // PARSE_ERROR;
						}
					}
					pos += tokenLength;
				}
				break ;
			// A name must be followed by '='; an attribute without a value, as in "<a b>", fails
			// here.
			case 8:
				if (IsWhitespace( current, tokenLength) !=  0) {
					pos += tokenLength;
				} else if (tokenLength == 1 && BytePointer.ToHandle(ref current).ReadByte() == 0x3D) { /* '=' */
					state = 9; // change state
					pos += tokenLength;
				} else {  
					return 0; // PARSE_ERROR;
				}
				break ;
			// Only quoted values are accepted, and the opening quote decides which quote closes
			// the value.
			case 9:
				if (IsWhitespace( current, tokenLength) !=  0) {
					pos += tokenLength;
				} else if (tokenLength == 1 && BytePointer.ToHandle(ref current).ReadByte() == 0x22) { /* '"' */
					state = 10; // change state
					pos += tokenLength;
					start = pos;
				} else if (tokenLength == 1 && BytePointer.ToHandle(ref current).ReadByte() == 0x27) { /* ASCII ''' */
					state = 11; // change state
					pos += tokenLength;
					start = pos;
				} else {  
					return 0; // PARSE_ERROR;
				}
				break ;
			// Double-quoted value: every byte up to the next '"' belongs to it, including '<', '>'
			// and apostrophes.
			case 10:
				if (tokenLength == 1 && BytePointer.ToHandle(ref current).ReadByte() == 0x22) { /* '"' */
					NativeString token = new NativeString();
					BytePointer tokenStart;
					tokenStart = BytePointer.Add( ref text, (int)(start));
					token.Bytes = tokenStart;
					token.ByteLength = pos-start;
					if (callback( 6, token.Bytes, token.ByteLength, context ) == 0) {
						return 0; // ACCEPT_ERROR
					}
					pos += tokenLength;
					// consumed counts from the attribute's first byte, which is the offset the
					// caller advances by.
					consumed = pos;
					return 1; // ACCEPT
				} else {
					pos += tokenLength;
				}
				break ;
			case 11:
				if (tokenLength == 1 && BytePointer.ToHandle(ref current).ReadByte() == 0x27) { /* ASCII ''' */
					NativeString token = new NativeString();
					BytePointer tokenStart;
					tokenStart = BytePointer.Add( ref text, (int)(start));
					token.Bytes = tokenStart;
					token.ByteLength = pos-start;
					if (callback( 6, token.Bytes, token.ByteLength, context ) == 0) {
						return 0; // ACCEPT_ERROR
					}
					pos += tokenLength;
					consumed = pos;
					return 1; // ACCEPT
				} else {
					pos += tokenLength;
				}
				break ;
			default:
				return 0; // PARSE_ERROR 
			}
		}
		// Running out of input before the closing quote is an error.
		return 0; // PARSE_ERROR 
	}
	
	
	/// <summary>
	/// Returns 1 only for a single-byte unit that is space, tab, CR or LF; a longer unit is never
	/// whitespace.
	/// </summary>
	static public byte IsWhitespace( BytePointer current, uint tokenLength )  {
		if ( tokenLength != 1 )  {
			return 0;
		}
		if ( (BytePointer.ToHandle(ref current).ReadByte() == 0x20) || (BytePointer.ToHandle(ref current).ReadByte() == 0x09) || 
			(BytePointer.ToHandle(ref current).ReadByte() == 0x0D) || (BytePointer.ToHandle(ref current).ReadByte() == 0x0A) ) {
			return 1;
		} else {
			return 0;
		}
	}

	static public FileContext CreateState()  {
		FileContext state = new FileContext();
		return state;
	}
	
	/// <summary>
	/// Clears every field of an image state, including the file and the map, without closing or
	/// freeing them. ReleaseState is the call that frees them first.
	/// </summary>
	static public void ResetState( FileContext state )  {
		state.Source.TotalSectors = 0;
		state.Source.Heads = 0;
		state.Source.Cylinders = 0;
		state.Source.SectorSize = 0;
		state.File = null;
		UIntPointer cache = UIntPointer.FromValue(null);
		state.Cache = cache;
		state.Position = 0;
		state.Length = 0;
		state.Reserved = 0;
		state.Workspace = null;
		state.Flags = 0;
	}
	
	/// <summary>
	/// Closes the file and frees the block map if present, then clears the state. After that both
	/// are null, so a second call only clears again.
	/// </summary>
	static public void ReleaseState( FileContext state )  {
		if (state.File != null)
		{
			CloseStream( state.File ) ;
		}
		if (UIntPointer.AreNotEqual(state.Cache, null))
		{
			ReleaseObject( state.Cache) ;
		}
		ResetState( state );
	}
	
	/// <summary>
	/// Opens one image file and checks it before use: a header read from offset 0 with one of two
	/// 16-byte signatures, size fields that are nonzero and cannot overflow, a block map read from
	/// byte 64, and a file length that matches the map exactly. Returns 0, -201 when the file
	/// cannot be opened, -202 on a failed read, -204 when the length is unknown, -205 when the map
	/// cannot be allocated, or -206 for a bad header. Every failure calls ReleaseState, so the
	/// caller gets back a cleared state with nothing left to free.
	/// </summary>
	static public int OpenStore( FileContext state,  BytePointer  path, byte  mode, uint  offset,  Workspace  workspace, uint  flags )  {
		long fileLength = 0;
		LargeRecord header = new LargeRecord();
		BytePointer  signature = BytePointer.FromString("WithoutFreeSpace");
		BytePointer  signatureExt = BytePointer.FromString("WithouFreSpacExt");
		// Map entries count sectors, or whole blocks with the newer signature.
		byte  blockEntries = 0;
		// TryOpenFile stores the opened stream in state.File, which ReleaseState closes on every
		// failure below.
		if (TryOpenFile( path, mode, ref state.File ) == 0)
		{
			ReleaseState( state );
			return -201 ;
		}
		BufferPointer headerBuffer = LargeRecord.ToBufferPointer(LargeRecord.Identity(header));
		if (TryReadBlock( state.File, (long)0, LargeRecord.BlockSize(), headerBuffer ) == 0)
		{
			ReleaseState( state );
			return -202 ;
		}
		BufferPointer  magic = header.Head ;
		BytePointer  magicBytes = BufferPointer.ToBytePointer(ref magic);
		// A match on the first signature leaves blockEntries at 0; only a match on the second sets
		// it.
		if (BytePointer.Compare( ref magicBytes, ref signature, 16 ) != 0)
		{
			if (BytePointer.Compare( ref magicBytes, ref signatureExt, 16 ) != 0)
			{
				ReleaseState( state );
				return -206 ;
			}
			blockEntries = 1;
		}
		// SixthSlot becomes the total sector count, so an empty disk is refused.
		if (header.SixthSlot == 0)
		{
			ReleaseState( state );
			return -206 ;
		}
		// SecondSlot and ThirdSlot are divisors in the cylinder count below, and FourthSlot is the
		// block size in sectors. Zeros here would mean a division by zero or empty blocks.
		if (header.SecondSlot == 0 || header.ThirdSlot == 0 || header.FourthSlot == 0)
		{
			ReleaseState( state );
			return -206 ;
		}
		// Keeps FifthSlot*4, the map size in bytes, within a uint.
		if ((ulong)header.FifthSlot > (ulong)(uint.MaxValue / (uint)sizeof(uint)))
		{
			ReleaseState( state );
			return -206 ;
		}
		// Keeps FourthSlot*512, the block size in bytes, within a uint.
		if ((ulong)header.FourthSlot > (ulong)(uint.MaxValue / 512u))
		{
			ReleaseState( state );
			return -206 ;
		}
		// The disk's sector count must fit in the blocks the map can address. With 2048-sector
		// blocks and 10 entries, that is at most 20480 sectors.
		if ((ulong)header.SixthSlot > (ulong)header.FifthSlot * (ulong)header.FourthSlot)
		{
			ReleaseState( state );
			return -206 ;
		}
		if (TryGetLength( state.File, ref fileLength ) == 0)
		{
			ReleaseState( state );
			return -204 ;
		}
		// The smallest file that can hold the 64-byte header and the map, rounded up to one sector
		// past it. Example: 100 entries give (400+65)/512+1 = 1 sector, or 512 bytes, and 112
		// entries give (448+65)/512+1 = 2 sectors, or 1024 bytes.
		long  minLength = ((header.FifthSlot*((uint)sizeof(uint))+65)/512+1)*512;
		if (fileLength < minLength)
		{
			ReleaseState( state );
			return -206 ;
		}
		// The map is held as uints in state.Cache, one entry per block.
		BufferPointer  table = CreateBuffer(header.FifthSlot*((uint)sizeof(uint)));
		UIntPointer cache = UIntPointer.FromBufferPointer(ref table);
		state.Cache = cache;
		if (UIntPointer.AreEqual(state.Cache, null))
		{
			ReleaseState( state );
			return -205 ;
		}
		BufferPointer tableBuffer = UIntPointer.ToBufferPointer(ref state.Cache);
		if (TryReadBlock( state.File, 64, header.FifthSlot*((uint)sizeof(uint)), tableBuffer ) == 0)
		{
			ReleaseState( state );
			return -202 ;
		}
		// Counts the blocks the file stores; a zero entry is a block the file does not hold.
		uint  usedBlocks = 0;
		uint  index = 0;
		while (index < header.FifthSlot) 
		{
			if (state.Cache[(int)index] != 0)
			{
				usedBlocks += 1;
				if (blockEntries != 0)
				{
					// With block entries, each value is converted to a sector offset, and a value
					// that would overflow is refused. Example: entry 3 with 2048-sector blocks
					// becomes 6144.
					if ((ulong)state.Cache[(int)index] * (ulong)header.FourthSlot > (ulong)uint.MaxValue)
					{
						ReleaseState( state );
						return -206 ;
					}
					state.Cache[(int)index] = state.Cache[(int)index] * header.FourthSlot;
				}
			}
			index += 1;
		}
		// The file must be exactly NinthSlot sectors plus one full block per used entry, no more
		// and no less. Example: NinthSlot 1, 2048-sector blocks and 3 used entries give 512 + 3 *
		// 1048576 = 3146240 bytes.
		long  expectedLength = ((long)header.NinthSlot)*(long)512+(long)header.FourthSlot*512*(long)usedBlocks;
		if (expectedLength != fileLength)
		{
			ReleaseState( state );
			return -206 ;
		}
		// The geometry and block sizes are stored only here, once all checks pass. Cylinders is
		// the total sector count divided by ThirdSlot and then by heads, using integer division.
		state.Source.TotalSectors = header.SixthSlot ;
		state.Source.Heads = header.SecondSlot ;
		state.Source.Cylinders = header.SixthSlot/header.ThirdSlot/header.SecondSlot ;
		state.Source.SectorSize = (uint)512 ;
		// Position holds the block size in bytes and Length the block size in sectors. ReadBytes
		// and ReadSectors read Position as the block size.
		state.Position = header.FourthSlot*512 ;
		state.Length = header.FourthSlot ;
		// ReadBytes adds Reserved to every map entry when it computes a file offset.
		state.Reserved = offset ;
		state.Workspace = workspace ;
		state.Flags = flags ;
		return 0 ;
	}
	
	static public void GetHeader( FileContext state, ref DiskGeometry2 geometry )  {
		geometry = state.Source;
	}
	
	/// <summary>
	/// Reads count bytes at a byte position of one image. A request past TotalSectors * SectorSize
	/// returns -207. Each chunk whose map entry is zero reads as zeros, and the other chunks are
	/// read from the file. Returns 0, or -202 on a failed read.
	/// </summary>
	static public int ReadBytes( FileContext state, long position, uint count, BufferPointer  buffer )  {
		ClusterRange  range = default(ClusterRange);
		if (position + (long)count > (long)((ulong)state.Source.TotalSectors * (ulong)state.Source.SectorSize))
		{
			return -207 ;
		}
		// The chunk cursor walks the request using the block size in bytes. Each step gives the
		// map index, the offset inside that block and the length to copy.
		for ( InitChunkCursor(ref range, state.Position, (ulong)position, count); HasChunkRemaining(ref range) != 0; AdvanceChunkCursor(ref range ) )
		{
			if (state.Cache[(int)range.ChunkIndex] == 0)
			{
				BufferPointer.Fill(buffer, 0, (int)range.ChunkLength);
			}
			else
			{
				// Map entries are sector numbers in the file. Example: entry 10, Reserved 0 and
				// ChunkOffset 100 read from byte 10*512+100 = 5220.
				long  blockOffset = (state.Cache[(int)range.ChunkIndex]+state.Reserved)*512L+(long)range.ChunkOffset;
				if (TryReadBlock( state.File, blockOffset, range.ChunkLength, buffer ) == 0)
				{
					return -202 ;
				}
			}
			// The output pointer moves on by each chunk's length, so the chunks land one after
			// another.
			buffer = BufferPointer.Add(ref buffer, (int)range.ChunkLength);
		}
		return 0 ;
	}

	/// <summary>
	/// Clears the cached text buffer and both GUID cursors without freeing them.
	/// </summary>
	static public void ResetCache( Node4 cache )  {
		BufferPointer pointer = BufferPointer.FromValue(null);
		cache.Pointer = pointer;
		NativeStringCursor primary = NativeStringCursor.FromValue(null);
		cache.Primary = primary;
		NativeStringCursor secondary = NativeStringCursor.FromValue(null);
		cache.Secondary = secondary;
	}
	
	/// <summary>
	/// Frees what ReadEntries stored in the cache, then clears it; on a cache that is already
	/// cleared it only clears again.
	/// </summary>
	static public void ReleaseCache( Node4 cache )  {
		if (BufferPointer.AreNotEqual(cache.Pointer, null))
		{
			ReleaseBuffer( cache.Pointer) ;
		}
		if (NativeStringCursor.AreNotEqual(cache.Primary, null))
		{
			ReleaseObject( cache.Primary) ;
		}
		if (NativeStringCursor.AreNotEqual(cache.Secondary, null))
		{
			ReleaseObject( cache.Secondary) ;
		}
		ResetCache( cache );
	}
	
	/// <summary>
	/// Collects GUID and ParentGUID from each "Shot" entry under builder.Parent into two parallel
	/// arrays with room for builder.Count entries, so entry i of each belongs to the same snapshot;
	/// a field the entry lacks is left empty. Returns the number of entries.
	/// </summary>
	static public uint CollectShotGuids( Table2 builder, NativeStringCursor ids, NativeStringCursor parentIds )  {
		uint  count = 0;
		uint  total = GetCount(builder.Parent.Primary);
		uint  index = 0;
		while (index < total) 
		{
			NativeString guid;
			NativeString parentGuid;
			guid = default(NativeString);
			parentGuid = default(NativeString);
			Node3 entry = (Node3) GetItem(builder.Parent.Primary, index);
			BytePointer shotName = BytePointer.FromString("Shot");
			// Entries not named Shot are skipped without using a slot, so slot numbers count only
			// Shot entries.
			if (MatchesName( entry, shotName ) == 0)
			{
				index += 1;
				continue;
			}
			BytePointer  guidName = BytePointer.FromString("GUID");
			// When the entry has no GUID child, guid keeps its default value and the slot holds an
			// empty text.
			FindChildReference( entry, guidName, ref guid );
			// Slots are written at the cursor's Index plus count. The arrays must hold one slot
			// for every Shot entry in the list, which is the Count that ReadDiskInfo computes.
			ref NativeString idSlot = ref ids.Items[ids.Index + (int)(count)];
			idSlot = guid ;
			BytePointer  parentGuidName = BytePointer.FromString("ParentGUID");
			FindChildReference( entry, parentGuidName, ref parentGuid );
			ref NativeString parentIdSlot = ref parentIds.Items[parentIds.Index + (int)(count)];
			parentIdSlot = parentGuid ;
			count += 1;
			index += 1;
		}
		return count;
	}
	
	/// <summary>
	/// Reads the descriptor at path and fills cache with the snapshot GUIDs and parent GUIDs, in
	/// the parallel order of CollectShotGuids, and stores their number in Size. The GUID texts
	/// point into the descriptor's text, so the text buffer is moved into cache.Pointer and lives
	/// as long as the cache. Returns 0, the error from ReadDiskInfo, or -205. On any error the
	/// cache is released and cleared.
	/// </summary>
	static public int ReadEntries( Node4 cache,  BytePointer  path )  {
		BufferPointer  buffer = new BufferPointer(260u);
		Table2 builder = new Table2();
		NativeStringCursor ids = NativeStringCursor.FromValue(null);
		NativeStringCursor parentIds = NativeStringCursor.FromValue(null);
		ResetBuilder(Table2.Identity(builder));
		int  result = ReadDiskInfo(Table2.Identity(builder), path, buffer);
		if (result == 0)
		{
			ids = new NativeStringCursor(new NativeString[(int)builder.Count], 0);
			if (NativeStringCursor.AreEqual(ids, null))
			{
				result = -205;
			}
			else
			{
				parentIds = new NativeStringCursor(new NativeString[(int)builder.Count], 0);
				if (NativeStringCursor.AreEqual(parentIds, null))
				{
					result = -205;
				}
				else
				{
					uint  count = CollectShotGuids(builder, ids, parentIds);
					// Ownership moves here: each value is stored in the cache and its local or
					// builder field is cleared. The frees at the end of the method then skip it,
					// and ReleaseBuilder does not free the text the GUIDs point into.
					ref BufferPointer pointerSlot = ref cache.Pointer;
					pointerSlot = builder.Buffer;
					builder.Buffer = BufferPointer.FromValue(null);
					cache.Primary = ids;
					ids = NativeStringCursor.FromValue(null);
					cache.Secondary = parentIds;
					parentIds = NativeStringCursor.FromValue(null);
					cache.Size = count;
					result = 0;
				}
			}
		}
		if (result != 0)
		{
			ReleaseCache( cache );
		}
		if (NativeStringCursor.AreNotEqual(ids, null))
		{
			ReleaseObject( ids );
		}
		if (NativeStringCursor.AreNotEqual(parentIds, null))
		{
			ReleaseObject( parentIds );
		}
		// The tree is freed here on every path; only the text buffer is kept, and only on success.
		ReleaseBuilder(Table2.Identity(builder));
		return result;
	}
	
	static public Scanner CreateCursor()  {
		Scanner scanner = new Scanner();
		return scanner;
	}
	
	/// <summary>
	/// Clears the disk geometry, the extent list and its count without freeing them.
	/// </summary>
	static public void ResetCursor( Scanner scanner )  {
		scanner.Geometry.TotalSectors = 0;
		scanner.Geometry.Heads = 0;
		scanner.Geometry.Cylinders = 0;
		scanner.Geometry.SectorSize = 0;
		scanner.Count = 0;
		VectorSlice extents = VectorSlice.FromValue(null);
		scanner.Vectors = extents;
		scanner.Flag = 0;
	}
	
	/// <summary>
	/// Closes the first Count extents, which are the ones OpenImageChainChecked has started to
	/// fill, then frees the list and clears the scanner.
	/// </summary>
	static public void ReleaseCursor( Scanner scanner )  {
		if (VectorSlice.IsNotEqual(scanner.Vectors, null))
		{
			for (uint i = 0; i < scanner.Count; i++)
			{
				CloseExtentSet(Segment4.FromItem(scanner.Vectors[(int)i]));
			}
			ReleaseObject( scanner.Vectors) ;
		}
		ResetCursor( scanner );
	}
	
	/// <summary>
	/// Opens a bundle without naming a snapshot, which selects the newest one.
	/// </summary>
	static public int ParseText( Scanner scanner,  BytePointer  path, byte  mode )  {
	    BytePointer  parent = BytePointer.FromValue(null);
		
	    int result = OpenImageChain(scanner, path, mode, parent);
	    return result;
	}
	
	/// <summary>
	/// Clears the builder's text buffer and tree without freeing them.
	/// </summary>
	static public void ResetBuilder( Table2 table )  {
		BufferPointer buffer = BufferPointer.FromValue(null);
		table.Buffer = buffer;
		table.Root = null;
	}
	
	/// <summary>
	/// Frees the text buffer and the tree if present, then clears both.
	/// </summary>
	static public void ReleaseBuilder( Table2 table )  {
		if (BufferPointer.AreNotEqual(table.Buffer, null))
		{
			ReleaseBuffer( table.Buffer) ;
		}
		if (table.Root != null)
		{
			DisposeDirectoryTree(table.Root) ;
		}
		ResetBuilder( table );
	}

	/// <summary>
	/// A new element with an empty name, no text and empty child and attribute lists.
	/// </summary>
	static public Node3 CreateDirectoryNode()  {
		Node3 node = new Node3();
		Reset(node.Primary);
		Reset(node.Secondary);
		node.Parent = null;
		node.Flags = 0;
		return node;
	}

	/// <summary>
	/// Disposes every child element of node and drops its attributes and text; both lists are
	/// left empty.
	/// </summary>
	static public void ReleaseNodeChildren( Node3 node )  {
		uint count = GetCount(node.Primary);
		for (uint index = 0; index < count; index++) {
			Node3 child = (Node3) GetItem(node.Primary, index);
			if (child != null) {
				DisposeDirectoryTree(child);
			}
		}
		Release(node.Primary);
		Release(node.Secondary);
		node.Text = default(NativeString);
	}

	/// <summary>
	/// Frees node together with all its descendants, depth first, through ReleaseNodeChildren.
	/// </summary>
	static public void DisposeDirectoryTree( Node3 node )  {
		ReleaseNodeChildren(node);
		node.Parent = null;
		node.Flags = 0;
		node.First = default(NativeString);
		ReleaseObject(node);
	}

	/// <summary>
	/// The final check of a parse: every element below node was closed (Flags bit 2). Returns 1
	/// when the tree is complete.
	/// </summary>
	static public byte CanRemoveNode( Node3 node )  {
		// The node passed in is not checked itself, only its descendants. A start tag ended with
		// '>' but never closed leaves bit 2 clear and fails the whole tree.
		uint count = GetCount(node.Primary);
		for (uint index = 0; index < count; index++) {
			Node3 child = (Node3) GetItem(node.Primary, index);
			if ((child.Flags & 2u) == 0) {
				return 0;
			}
			if (CanRemoveNode(child) == 0) {
				return 0;
			}
		}
		return 1;
	}

	/// <summary>
	/// The TokenCallback that builds the tree (token kinds as in ScanMarkup). The context is a
	/// Container whose Node is the open element. Returns 0 on a closing tag that does not match
	/// the open element, on a close above the root, or when a list cannot grow.
	/// </summary>
	static public byte UpdateNodeState( int kind, BytePointer bytes, uint length, object context )  {
		// Returns 0 when there is no open element, and a 0 stops ScanMarkup.
		Container container = (Container) context;
		Node3 node = container.Node;
		if (node == null) {
			return 0;
		}
		switch (kind) {
		case 0:
			// Only the first non-blank run of text is kept, without its surrounding whitespace.
			while (length > 0 && IsWhitespace(bytes, 1) != 0) {
				bytes = BytePointer.Add(ref bytes, 1);
				length -= 1;
			}
			while (length > 0 && IsWhitespace(BytePointer.Add(ref bytes, (int)(length - 1)), 1) != 0) {
				length -= 1;
			}
			if (length > 0 && node.Text.ByteLength == 0) {
				node.Text.Bytes = bytes;
				node.Text.ByteLength = length;
			}
			break;
		case 1:
			// A start-tag name creates a child of the open element. The child becomes the open
			// element, so its attributes and content attach to it.
			Node3 child = CreateDirectoryNode();
			child.Parent = node;
			child.First.Bytes = bytes;
			child.First.ByteLength = length;
			if (Append(node.Primary, child) == 0) {
				DisposeDirectoryTree(child);
				return 0;
			}
			container.Node = child;
			break;
		// Bit 1 marks a start tag ended with '>'; the element stays open until its closing tag.
		case 2:
			node.Flags |= 1u;
			break;
		// A self-closing tag sets bits 1 and 2 and returns to the parent at once. The root has no
		// parent, so this fails when no element is open.
		case 3:
			if (node.Parent == null) {
				return 0;
			}
			node.Flags |= 3u;
			container.Node = node.Parent;
			break;
		// The closing name must equal the open element's name byte for byte, so "<a></b>" fails
		// here.
		case 4:
			if (node.Parent == null || MatchesNameBytes(node, bytes, length) == 0) {
				return 0;
			}
			node.Flags |= 2u;
			container.Node = node.Parent;
			break;
		// Attributes are appended in order, so the value that follows attaches to the newest one.
		// Pseudo-attributes of an instruction, such as version in "<?xml version='1.0'?>", are
		// also appended to the open element.
		case 5:
			Metadata attribute = new Metadata();
			attribute.Name.Bytes = bytes;
			attribute.Name.ByteLength = length;
			if (Append(node.Secondary, attribute) == 0) {
				return 0;
			}
			break;
		// A value with no attribute before it is refused.
		case 6:
			if (GetCount(node.Secondary) == 0) {
				return 0;
			}
			Metadata last = (Metadata) PeekLast(node.Secondary);
			last.Value.Bytes = bytes;
			last.Value.ByteLength = length;
			break;
		default:
			// processing instructions and comments are skipped
			break;
		}
		// Version keeps the kind of the last accepted token.
		container.Version = (uint)kind;
		return 1;
	}

	/// <summary>
	/// Returns 1 when the element's name is exactly the length bytes at name.
	/// </summary>
	static public byte MatchesNameBytes( Node3 entry, BytePointer name, uint length )  {
		// Lengths must match first, so "ab" never matches "abc", and an empty name matches only an
		// empty name.
		if (entry.First.ByteLength != length) {
			return 0;
		}
		BytePointer own = entry.First.Bytes;
		if (length != 0 && BytePointer.Compare(ref own, ref name, (int)length) != 0) {
			return 0;
		}
		return 1;
	}

	/// <summary>
	/// Returns 1 when the element's name equals the zero-terminated name.
	/// </summary>
	static public byte MatchesName( Node3 entry, BytePointer name )  {
		// Counts the bytes up to the first zero byte, then compares by length and content.
		uint length = 0;
		BytePointer current = name;
		while (BytePointer.ToHandle(ref current).ReadByte() != 0) {
			length += 1;
			current = BytePointer.Add(ref name, (int)length);
		}
		return MatchesNameBytes(entry, name, length);
	}

	/// <summary>
	/// The first child element of entry named name (zero-terminated), or null.
	/// </summary>
	static public Node3 FindChildNode( Node3 entry, BytePointer name )  {
		if (entry == null) {
			return null;
		}
		// Only direct children are searched, in document order.
		uint count = GetCount(entry.Primary);
		for (uint index = 0; index < count; index++) {
			Node3 child = (Node3) GetItem(entry.Primary, index);
			if (MatchesName(child, name) != 0) {
				return child;
			}
		}
		return null;
	}

	/// <summary>
	/// Sets value to the text of the first child element of entry named name. Returns 1 if there
	/// is such a child, else 0 with value left as it was.
	/// </summary>
	static public byte FindChildReference( Node3 entry, BytePointer name, ref NativeString value )  {
		Node3 child = FindChildNode(entry, name);
		if (child == null) {
			return 0;
		}
		// value takes the child's trimmed text, which is empty when the child has none.
		value = child.Text;
		return 1;
	}

	/// <summary>
	/// Reads and parses a Parallels DiskDescriptor.xml. On success builder holds the file text
	/// (Buffer), the tree (Root), the element that lists the snapshots (Parent, the document
	/// element when there is no snapshot list) and the number of "Shot" entries (Count). The
	/// scratch buffer is not needed for a descriptor named by its own path.
	/// </summary>
	static public int ReadDiskInfo( Table2 builder, BytePointer path, BufferPointer scratch )  {
		System.IO.FileStream file = null;
		long length = 0;
		if (TryOpenFile(path, 1, ref file) == 0) {
			return -201;
		}
		if (TryGetLength(file, ref length) == 0) {
			CloseStream(file);
			return -204;
		}
		// A descriptor is a few kilobytes; anything empty or above 16 MiB is not one.
		if (length <= 0 || length > 16L * 1024L * 1024L) {
			CloseStream(file);
			return -206;
		}
		BufferPointer text = CreateBuffer((uint)length);
		if (BufferPointer.AreEqual(text, null)) {
			CloseStream(file);
			return -205;
		}
		if (TryReadBlock(file, 0L, (uint)length, text) == 0) {
			CloseStream(file);
			ReleaseBuffer(text);
			return -202;
		}
		CloseStream(file);
		// The buffer is handed to builder before parsing, so ReleaseBuilder frees it on every
		// later path, including a failed parse.
		builder.Buffer = text;
		builder.Root = ParseMarkup(BufferPointer.ToBytePointer(ref text), (uint)length);
		// A failed parse leaves Root null. A tree with no element, as for text alone, is refused
		// as well.
		if (builder.Root == null || GetCount(builder.Root.Primary) == 0) {
			return -206;
		}
		// The first top-level element is the document element. Instructions and comments add no
		// elements, so a declaration before it does not change this.
		Node3 document = (Node3) GetItem(builder.Root.Primary, 0);
		Node3 snapshots = FindChildNode(document, BytePointer.FromString("Snapshots"));
		// Count is the number of Shot entries that CollectShotGuids will find, since it uses the
		// same list and the same name test. Arrays of this size are therefore large enough.
		builder.Parent = snapshots != null ? snapshots : document;
		builder.Count = 0;
		uint count = GetCount(builder.Parent.Primary);
		for (uint index = 0; index < count; index++) {
			if (MatchesName((Node3) GetItem(builder.Parent.Primary, index), BytePointer.FromString("Shot")) != 0) {
				builder.Count += 1;
			}
		}
		return 0;
	}

	/// <summary>
	/// Returns 1 when both texts hold the same bytes, ignoring ASCII case (GUIDs may be written
	/// either way).
	/// </summary>
	static public byte SameGuidText( ref NativeString left, ref NativeString right )  {
		// Example: "{AB-1}" and "{ab-1}" match, while texts of different lengths never do.
		if (left.ByteLength != right.ByteLength) {
			return 0;
		}
		for (uint index = 0; index < left.ByteLength; index++) {
			BytePointer a = BytePointer.Add(ref left.Bytes, (int)index);
			BytePointer b = BytePointer.Add(ref right.Bytes, (int)index);
			int x = BytePointer.ToHandle(ref a).ReadByte();
			int y = BytePointer.ToHandle(ref b).ReadByte();
			// Only A to Z are folded, by adding 0x20: 'A' (0x41) becomes 'a' (0x61).
			if (x >= 0x41 && x <= 0x5A) x += 0x20;
			if (y >= 0x41 && y <= 0x5A) y += 0x20;
			if (x != y) {
				return 0;
			}
		}
		return 1;
	}

	/// <summary>
	/// Returns 1 for an empty GUID or one made only of zeros, braces and dashes (no parent).
	/// </summary>
	static public byte IsNullGuid( ref NativeString guid )  {
		// Example: "{00000000-0000-0000-0000-000000000000}" returns 1, and any hex digit other
		// than 0 returns 0.
		for (uint index = 0; index < guid.ByteLength; index++) {
			BytePointer a = BytePointer.Add(ref guid.Bytes, (int)index);
			byte c = BytePointer.ToHandle(ref a).ReadByte();
			if (c != 0x30 && c != 0x2D && c != 0x7B && c != 0x7D) {
				return 0;
			}
		}
		return 1;
	}

	/// <summary>
	/// Opens a Parallels bundle from its DiskDescriptor.xml at path. snapshot (zero-terminated, or
	/// null for the newest one) names the snapshot to show; its image and those of its parents,
	/// found through "ParentGUID", are stacked in every storage extent, newest first. A bundle
	/// with no snapshot list stacks its images in reverse document order. Returns 0, or -201 to
	/// -207 as OpenStore does, -206 for a descriptor that does not describe a usable disk.
	/// </summary>
	static public int OpenImageChain( Scanner scanner, BytePointer path, byte mode, BytePointer snapshot )  {
		// The builder is released on every path, and the scanner only on failure, after which it
		// holds no opened layer.
		Table2 builder = new Table2();
		ResetBuilder(builder);
		int result = OpenImageChainChecked(scanner, builder, path, mode, snapshot);
		ReleaseBuilder(builder);
		if (result != 0) {
			ReleaseCursor(scanner);
		}
		return result;
	}

	static private int OpenImageChainChecked( Scanner scanner, Table2 builder, BytePointer path, byte mode, BytePointer snapshot )  {
		// Everything below reads the tree and texts that builder owns. They stay valid until
		// OpenImageChain releases the builder.
		int result = ReadDiskInfo(builder, path, new BufferPointer(260u));
		if (result != 0) {
			return result;
		}
		Node3 document = (Node3) GetItem(builder.Root.Primary, 0);
		BytePointer guidName = BytePointer.FromString("GUID");

		// The chain of snapshot GUIDs, newest first.
		NativeString[] ids = new NativeString[(int)builder.Count];
		NativeString[] parentIds = new NativeString[(int)builder.Count];
		uint shots = CollectShotGuids(builder, new NativeStringCursor(ids, 0), new NativeStringCursor(parentIds, 0));
		// The chain has one slot more than there are snapshots, since its last link may be a
		// parent GUID that names no Shot entry.
		NativeString[] chain = new NativeString[(int)shots + 1];
		uint chainLength = 0;
		if (builder.Count != 0) {
			NativeString current = default(NativeString);
			if (BytePointer.AreNotEqual(snapshot, null)) {
				AssignBytes(ref current, snapshot);
			} else {
				// The newest snapshot is the one that is no other snapshot's parent.
				for (uint index = 0; index < shots && current.ByteLength == 0; index++) {
					byte isParent = 0;
					for (uint other = 0; other < shots; other++) {
						if (SameGuidText(ref parentIds[(int)other], ref ids[(int)index]) != 0) {
							isParent = 1;
						}
					}
					if (isParent == 0) {
						current = ids[(int)index];
					}
				}
			}
			// The chain follows ParentGUID links from the chosen snapshot until an empty or
			// all-zero GUID; for the example above it is C, B, A. A GUID that names no Shot entry
			// is still added, and its parent reads as empty, which ends the chain.
			while (current.ByteLength != 0 && IsNullGuid(ref current) == 0) {
				// Without a repeated link at most shots+1 links are written, so needing another
				// one means the links loop.
				if (chainLength > shots) {
					return -206; // the parents form a loop
				}
				chain[(int)chainLength] = current;
				chainLength += 1;
				NativeString parentGuid = default(NativeString);
				for (uint index = 0; index < shots; index++) {
					if (SameGuidText(ref ids[(int)index], ref current) != 0) {
						parentGuid = parentIds[(int)index];
						break;
					}
				}
				current = parentGuid;
			}
			// Having no snapshot to start from is refused, as when every Shot is another one's
			// parent.
			if (chainLength == 0) {
				return -206;
			}
		}

		// Disk size and geometry.
		Node3 parameters = FindChildNode(document, BytePointer.FromString("Disk_Parameters"));
		Node3 storageData = FindChildNode(document, BytePointer.FromString("StorageData"));
		if (parameters == null || storageData == null) {
			return -206;
		}
		NativeString field = default(NativeString);
		ulong diskSize = 0;
		uint heads = 0, sectors = 0, cylinders = 0;
		// Disk_size is required and counts sectors, since it becomes the total sector count.
		// Heads, Sectors and Cylinders are optional and stay 0 when they are absent or not read.
		if (FindChildReference(parameters, BytePointer.FromString("Disk_size"), ref field) == 0 || TryReadULong(ref field, ref diskSize) == 0) {
			return -206;
		}
		field = default(NativeString);
		if (FindChildReference(parameters, BytePointer.FromString("Heads"), ref field) != 0) {
			TryReadUInt(ref field, ref heads);
		}
		field = default(NativeString);
		if (FindChildReference(parameters, BytePointer.FromString("Sectors"), ref field) != 0) {
			TryReadUInt(ref field, ref sectors);
		}
		field = default(NativeString);
		if (FindChildReference(parameters, BytePointer.FromString("Cylinders"), ref field) != 0) {
			TryReadUInt(ref field, ref cylinders);
		}
		// Zero sectors, or more than uint.MaxValue, is refused. Because End may not exceed this
		// size, Start and End can be stored as uint below.
		if (diskSize == 0 || diskSize > uint.MaxValue) {
			return -206;
		}

		// One extent per "Storage" element.
		BytePointer storageName = BytePointer.FromString("Storage");
		uint storages = 0;
		uint children = GetCount(storageData.Primary);
		for (uint index = 0; index < children; index++) {
			if (MatchesName((Node3) GetItem(storageData.Primary, index), storageName) != 0) {
				storages += 1;
			}
		}
		if (storages == 0) {
			return -206;
		}
		// The extent list is stored in the scanner before any extent is filled, so a failure below
		// is cleaned up by ReleaseCursor.
		VectorSlice extents = new VectorSlice(storages);
		if (VectorSlice.IsEqual(extents, null)) {
			return -205;
		}
		scanner.Vectors = extents;
		scanner.Count = 0;

		// Each image File name is resolved against the descriptor's own path.
		NativeString basePath = default(NativeString);
		AssignBytes(ref basePath, path);
		BufferPointer scratchStorage = new BufferPointer(1024u);
		BufferPointer outputStorage = new BufferPointer(1024u);
		for (uint index = 0; index < children; index++) {
			Node3 storage = (Node3) GetItem(storageData.Primary, index);
			if (MatchesName(storage, storageName) == 0) {
				continue;
			}
			Range range = new Range();
			ulong value = 0;
			uint blockSize = 0;
			field = default(NativeString);
			if (FindChildReference(storage, BytePointer.FromString("Start"), ref field) == 0 || TryReadULong(ref field, ref value) == 0) {
				return -206;
			}
			range.Start = value;
			field = default(NativeString);
			if (FindChildReference(storage, BytePointer.FromString("End"), ref field) == 0 || TryReadULong(ref field, ref value) == 0) {
				return -206;
			}
			range.End = value;
			field = default(NativeString);
			if (FindChildReference(storage, BytePointer.FromString("Blocksize"), ref field) != 0) {
				TryReadUInt(ref field, ref blockSize);
			}
			range.BlockSize = blockSize;
			// Each extent must be non-empty and lie inside the disk; Blocksize is optional and
			// stays 0.
			if (range.End <= range.Start || range.End > diskSize) {
				return -206;
			}

			// The images of this extent, newest first.
			BytePointer imageName = BytePointer.FromString("Image");
			uint imageCount = GetCount(storage.Primary);
			Node3[] images = new Node3[(int)imageCount];
			uint layers = 0;
			if (chainLength != 0) {
				// For each chain link in order, the first Image whose GUID matches is taken, so
				// the images end up newest first.
				for (uint link = 0; link < chainLength; link++) {
					for (uint item = 0; item < imageCount; item++) {
						Node3 image = (Node3) GetItem(storage.Primary, item);
						NativeString guid = default(NativeString);
						if (MatchesName(image, imageName) != 0 && FindChildReference(image, guidName, ref guid) != 0 && SameGuidText(ref guid, ref chain[(int)link]) != 0) {
							images[(int)layers] = image;
							layers += 1;
							break;
						}
					}
				}
				if (layers != chainLength) {
					return -206; // a snapshot has no image in this extent
				}
			} else {
				// Without snapshots, the images are taken from last to first in document order.
				for (uint item = imageCount; item > 0; item--) {
					Node3 image = (Node3) GetItem(storage.Primary, item - 1);
					if (MatchesName(image, imageName) != 0) {
						images[(int)layers] = image;
						layers += 1;
					}
				}
				if (layers == 0) {
					return -206;
				}
			}

			// Count is raised before the layer array is checked and filled, so ReleaseCursor
			// closes this extent even when a later step fails.
			Segment4 extent = scanner.Vectors[(int)scanner.Count];
			extent.Start = (uint)range.Start;
			extent.End = (uint)range.End;
			extent.Length = range.BlockSize;
			extent.Items = new ArraySlice(layers);
			extent.Count = 0;
			scanner.Count += 1;
			if (extent.Items.Items == null) {
				return -205;
			}
			for (uint layer = 0; layer < layers; layer++) {
				NativeString fileName = default(NativeString);
				if (FindChildReference(images[(int)layer], BytePointer.FromString("File"), ref fileName) == 0 || fileName.ByteLength == 0) {
					return -206;
				}
				StringBuffer scratch = default(StringBuffer);
				StringBuffer output = default(StringBuffer);
				InitBuffer(ref scratch, scratchStorage, 0u, 1024u);
				InitBuffer(ref output, outputStorage, 0u, 1024u);
				// The resolved path must fit, with its terminating zero, in the 1024-byte output
				// buffer. outputStorage is reused for every layer.
				if (ResolveRelativePath(ref fileName, ref basePath, ref scratch, ref output) == 0 || TryAppendNul(ref output) == 0) {
					return -206;
				}
				Workspace workspace = extent.Items[(int)layer];
				workspace.Context = CreateState();
				ResetState(workspace.Context);
				// The layer index is passed as the image's Flags, and the file offset is 0.
				result = OpenStore(workspace.Context, BufferPointer.ToBytePointer(ref outputStorage), mode, 0u, workspace, layer);
				if (result != 0) {
					// OpenStore has already released the state on failure, and clearing Context
					// keeps CloseExtentSet from releasing it again.
					workspace.Context = null;
					return result;
				}
				extent.Count += 1;
				// Every layer must cover the whole extent.
				if ((ulong)workspace.Context.Source.TotalSectors < range.End - range.Start) {
					return -206;
				}
			}
		}

		// The disk geometry comes from the descriptor, not from the images, and uses 512-byte
		// sectors.
		scanner.Geometry.TotalSectors = (uint)diskSize;
		scanner.Geometry.Heads = heads;
		scanner.Geometry.SectorsPerTrack = sectors;
		scanner.Geometry.Cylinders = cylinders;
		scanner.Geometry.SectorSize = 512u;
		scanner.Flag = 1;
		return 0;
	}

	/// <summary>
	/// Closes every image layer of one bundle extent and frees the layer array.
	/// </summary>
	static public void CloseExtentSet( Segment4 extent )  {
		// Only the first Count layers were opened, because Count is raised only after a successful
		// OpenStore.
		if (extent.Items.Items != null) {
			for (uint index = 0; index < extent.Count; index++) {
				Workspace workspace = extent.Items[(int)index];
				if (workspace.Context != null) {
					ReleaseState(workspace.Context);
					workspace.Context = null;
				}
			}
			ReleaseObject(extent.Items);
		}
		// Afterwards the extent is empty, so closing it again only clears it.
		extent.Items = new ArraySlice(null, 0);
		extent.Count = 0;
		extent.Start = 0;
		extent.End = 0;
		extent.Length = 0;
	}

	static public void GetGeometry( Scanner scanner, ref DiskGeometry2 geometry )  {
		geometry = scanner.Geometry;
	}

	/// <summary>
	/// Reads count bytes at byte position of a bundle. Each piece is taken from the newest layer
	/// of its extent that holds its block; blocks that no layer holds, and sectors outside every
	/// extent, read as zeros.
	/// </summary>
	static public int ReadSectors( Scanner scanner, long position, uint count, BufferPointer buffer )  {
		// A negative position, or a request that reaches past the disk size in bytes, returns
		// -207.
		if (position < 0 || position + (long)count > (long)((ulong)scanner.Geometry.TotalSectors * (ulong)scanner.Geometry.SectorSize)) {
			return -207;
		}
		while (count > 0) {
			// Outside every extent, only the rest of the current 512-byte sector is filled with
			// zeros, so each sector is looked up afresh. Inside an extent, a piece may run much
			// further.
			ulong sector = (ulong)position / 512ul;
			uint piece = 512u - (uint)((ulong)position % 512ul);
			Segment4 extent = null;
			// The first extent that holds the sector is used.
			for (uint index = 0; index < scanner.Count; index++) {
				Segment4 candidate = scanner.Vectors[(int)index];
				if (sector >= candidate.Start && sector < candidate.End) {
					extent = candidate;
					break;
				}
			}
			if (piece > count) {
				piece = count;
			}
			if (extent == null) {
				BufferPointer.Fill(buffer, 0, (int)piece);
			} else {
				// relative is the byte offset inside the extent, and it is also the byte position
				// passed to each layer's image.
				long relative = position - (long)extent.Start * 512L;
				long extentEnd = (long)extent.End * 512L - (long)extent.Start * 512L;
				// One piece stays inside the extent and inside one block of every layer looked at,
				// since a newer layer may hold the next block.
				piece = count;
				if ((long)piece > extentEnd - relative) {
					piece = (uint)(extentEnd - relative);
				}
				byte found = 0;
				// Layers are tried newest first, and the first one whose map entry for this block
				// is nonzero serves the piece.
				for (uint layer = 0; layer < extent.Count && found == 0; layer++) {
					FileContext context = extent.Items[(int)layer].Context;
					// Example: with 2048-sector blocks (1048576 bytes), relative 1048000 and 4096
					// bytes asked, block is 0 and span is 576. Only 576 bytes are read now, and
					// the next pass starts at block 1.
					uint block = (uint)(relative / (long)context.Position);
					uint span = context.Position - (uint)(relative % (long)context.Position);
					if (span < piece) {
						piece = span;
					}
					if (context.Cache[(int)block] != 0) {
						int result = ReadBytes(context, relative, piece, buffer);
						if (result != 0) {
							return result;
						}
						found = 1;
					}
				}
				// No layer holds the block, so the piece reads as zeros.
				if (found == 0) {
					BufferPointer.Fill(buffer, 0, (int)piece);
				}
			}
			buffer = BufferPointer.Add(ref buffer, (int)piece);
			position += piece;
			count -= piece;
		}
		return 0;
	}
}
}
