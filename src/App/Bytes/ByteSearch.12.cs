using Buffers;

namespace App.Bytes {

internal partial class ByteSearch
{
	/// <summary>
	/// Parses markup into a new root node. It returns null if the node cannot be made, the scan
	/// fails, or the final check fails. On failure the partial tree is disposed, so the caller owns
	/// the result only on success.
	/// </summary>
	static public Node3 ParseMarkup( BytePointer text, uint length )  {
		Container container = new Container();
		Node3 node = CreateDirectoryNode () ;
		if (node == null) { 
			return null; // cannot create an element object
		}
		ReleaseNodeChildren (node);
		node.Parent = null;
		node.Flags = 0;
		BytePointer empty = BytePointer.FromValue(null);
		node.First.Bytes = empty;
		node.First.ByteLength = 0;		
		container.Version = 0;
		container.Node = node ;
		if (ScanMarkup( text, length, new TokenCallback(UpdateNodeState), Container.Identity(container) ) == 0) { 
			DisposeDirectoryTree (node);
			return null; // parsing error
		}
		if (CanRemoveNode (node) == 0) {
			DisposeDirectoryTree (node);
			return null;
		}
		return node; // OK 
	}

	/// <summary>
	/// Byte-level state machine over the markup. It reports tokens to the callback by kind: 0 text,
	/// 1 element name, 2 end of open tag, 3 self-closing, 4 closing name, 7 and 8 processing
	/// instruction, 9 comment. It returns 1 on success and 0 on any syntax error or callback
	/// refusal.
	/// </summary>
	static public byte ScanMarkup( BytePointer text, uint length, TokenCallback callback, object context )  {
		uint tokenLength = 0, consumed = 0, nextLength = 0;
		uint state, pos, start, remaining;
		/* let's start from the start of the buffer */
		state = 0; // the current state
		pos = 0; // current pos in buffer
		start = 0; // starting point of the current token
		while ( pos < length ) {
			BytePointer current = BytePointer.Add( ref text, (int)(pos) );
			remaining = length - pos;
			// Each step measures one character, which may be several bytes. Delimiter checks apply
			// only when the length is 1, so multibyte characters never match them.
			if (InvokeMeasure (current, remaining, ref tokenLength, 2) == 0) { 
				return 0; // PARSE_ERROR; 
			}
			switch( state )  {
			case 0:
				// Text seen before '<' is reported as kind 0, even when it is empty.
				if (tokenLength == 1 && BytePointer.ToHandle(ref current).ReadByte() == 0x3C) { /* '<' */
					NativeString token = new NativeString();
					BytePointer tokenStart;
					tokenStart = BytePointer.Add( ref text, (int)(start));
					token.Bytes = tokenStart;
					token.ByteLength = pos-start;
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
					// Attributes are scanned separately, and the scan resumes after the full
					// name="value" span it consumed.
					if (ScanAttribute( current, length-pos, callback, context, ref consumed) == 0) {
						return 0; // syntax error
					}
					pos += consumed;
				}
				break ;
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
			case 10:
				// Looks one character ahead so that "--" ends the comment. A lone '-' together
				// with the character after it is skipped as part of the comment. The comment body
				// runs from start up to the first '-' of "--", and the '>' that follows is matched
				// in state 4.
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
		
		// Input may end only in text state. The trailing text is flushed as kind 0; an
		// unterminated tag or comment is an error.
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
	/// Scans one name="value" or name='value' pair, reporting the name as kind 5 and the value as
	/// kind 6. On success it sets consumed to the bytes used, including the closing quote. It fails
	/// if the input ends before the quote closes.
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
			case 10:
				// Inside a quoted value any character except the matching quote is taken
				// literally, including '<' and the other quote kind.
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
		return 0; // PARSE_ERROR 
	}
	
	
	/// <summary>
	/// Only single-byte space, tab, CR and LF count as whitespace.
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
	
	static public void ResetState( FileContext state )  {
		state.Source.Sectors = 0;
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
	/// Closes the file and frees the map, then clears every field, so the state can be reused or
	/// released again.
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
	/// Opens an image and checks its header and block map against the file size. It returns 0 on
	/// success, or a negative code; every failure path releases the state first.
	/// </summary>
	static public int OpenStore( FileContext state,  BytePointer  path, byte  mode, uint  offset,  Workspace  workspace, uint  flags )  {
		long fileLength = 0;
		LargeRecord header = new LargeRecord();
		BytePointer  signature = BytePointer.FromString("WithoutFreeSpace");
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
		// The first 16 bytes of the header must equal the signature string.
		if (BytePointer.Compare( ref magicBytes, ref signature, 16 ) != 0)
		{
			ReleaseState( state );
			return -206 ;
		}
		// A zero sector count, heads, or third slot would give an empty disk or a division by zero
		// in the cylinder calculation below.
		if (header.SixthSlot == 0)
		{
			ReleaseState( state );
			return -206 ;
		}
		if (header.SecondSlot == 0 || header.ThirdSlot == 0 || header.FourthSlot == 0)
		{
			ReleaseState( state );
			return -206 ;
		}
		// Caps the map entry count so that FifthSlot*4, the map size in bytes, fits in a uint.
		if ((ulong)header.FifthSlot > (ulong)(uint.MaxValue / (uint)sizeof(uint)))
		{
			ReleaseState( state );
			return -206 ;
		}
		// Caps sectors per block so that FourthSlot*512, stored as the block size in bytes, fits
		// in a uint.
		if ((ulong)header.FourthSlot > (ulong)(uint.MaxValue / 512u))
		{
			ReleaseState( state );
			return -206 ;
		}
		// The total sector count must fit inside the blocks the map can address; the product is
		// taken in ulong so it cannot wrap.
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
		// Minimum file length is the header plus the block map, rounded up to a whole 512-byte
		// sector. Example: with 1000 map entries, (1000*4+65)/512 = 7, plus 1, gives 8 sectors =
		// 4096 bytes. The +1 always adds a sector, even when the sum is already a multiple of 512.
		long  minLength = ((header.FifthSlot*((uint)sizeof(uint))+65)/512+1)*512;
		if (fileLength < minLength)
		{
			ReleaseState( state );
			return -206 ;
		}
		BufferPointer  table = CreateBuffer(header.FifthSlot*((uint)sizeof(uint)));
		UIntPointer cache = UIntPointer.FromBufferPointer(ref table);
		state.Cache = cache;
		if (UIntPointer.AreEqual(state.Cache, null))
		{
			ReleaseState( state );
			return -205 ;
		}
		BufferPointer tableBuffer = UIntPointer.ToBufferPointer(ref state.Cache);
		// The block map starts at byte 64, right after the header block, and holds one uint per
		// block.
		if (TryReadBlock( state.File, 64, header.FifthSlot*((uint)sizeof(uint)), tableBuffer ) == 0)
		{
			ReleaseState( state );
			return -202 ;
		}
		uint  usedBlocks = 0;
		uint  index = 0;
		while (index < header.FifthSlot) 
		{
			// A zero map entry marks a block that is not stored in the file; only nonzero entries
			// count toward the expected file length.
			if (state.Cache[(int)index] != 0)
			{
				usedBlocks += 1;
			}
			index += 1;
		}
		// The file must be exactly the leading area (NinthSlot sectors) plus one block of
		// FourthSlot sectors for each nonzero map entry. Example: NinthSlot=8, FourthSlot=4096, 3
		// used blocks gives 8*512 + 4096*512*3 = 6295552 bytes. Any trailing or missing bytes are
		// rejected.
		long  expectedLength = ((long)header.NinthSlot)*(long)512+(long)header.FourthSlot*512*(long)usedBlocks;
		if (expectedLength != fileLength)
		{
			ReleaseState( state );
			return -206 ;
		}
		state.Source.Sectors = header.SixthSlot ;
		state.Source.Heads = header.SecondSlot ;
		// Cylinders are the total sectors divided by ThirdSlot, then by heads; integer division
		// drops any remainder.
		state.Source.Cylinders = header.SixthSlot/header.ThirdSlot/header.SecondSlot ;
		state.Source.SectorSize = (uint)512 ;
		state.Position = header.FourthSlot*512 ;
		state.Length = header.FourthSlot ;
		state.Reserved = offset ;
		state.Workspace = workspace ;
		state.Flags = flags ;
		return 0 ;
	}
	
	static public void GetHeader( FileContext state, ref DiskGeometry2 geometry )  {
		geometry = state.Source;
	}
	
	static public int ReadBytes( FileContext state, long position, uint count, BufferPointer  buffer )  {
		ClusterRange  range = default(ClusterRange);
		// Rejects any read that would run past the disk's total byte size, sectors times sector
		// size.
		if (position + (long)count > (long)((ulong)state.Source.Sectors * (ulong)state.Source.SectorSize))
		{
			return -207 ;
		}
		for ( InitChunkCursor(ref range, state.Position, (ulong)position, count); HasChunkRemaining(ref range) != 0; AdvanceChunkCursor(ref range ) )
		{
			// Unmapped blocks read as zeros instead of touching the file.
			if (state.Cache[(int)range.Cluster] == 0)
			{
				BufferPointer.Fill(buffer, 0, (int)range.Length);
			}
			else
			{
				// A map entry is a sector number; Reserved, the caller's offset, is added before
				// scaling to bytes.
				long  blockOffset = (state.Cache[(int)range.Cluster]+state.Reserved)*512L+(long)range.Offset;
				if (TryReadBlock( state.File, blockOffset, range.Length, buffer ) == 0)
				{
					return -202 ;
				}
			}
			// The output pointer moves past each chunk, so chunks fill the buffer in order.
			buffer = BufferPointer.Add(ref buffer, (int)range.Length);
		}
		return 0 ;
	}

	static public void ResetCache( Node4 cache )  {
		BufferPointer pointer = BufferPointer.FromValue(null);
		cache.Pointer = pointer;
		NativeStringCursor primary = NativeStringCursor.FromValue(null);
		cache.Primary = primary;
		NativeStringCursor secondary = NativeStringCursor.FromValue(null);
		cache.Secondary = secondary;
	}
	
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
	/// Collects GUID and ParentGUID from each "Shot" entry into two parallel arrays, so entry i of
	/// each belongs to the same snapshot. Arrays are sized to builder.Count. On success the cache
	/// takes ownership of the buffer and both arrays; the locals are nulled so the cleanup below
	/// does not free them.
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
					uint  count = 0;
					uint  total = GetCount(Segment3.Wrap(builder.Parent.Primary));
					uint  index = 0;
					while (index < total) 
					{
						NativeString guid;
						NativeString parentGuid;
						guid = default(NativeString);
						parentGuid = default(NativeString);
						Node3 entry = (Node3) GetItem(Segment3.Wrap(builder.Parent.Primary), index);
						BytePointer shotName = BytePointer.FromString("Shot");
						// Entries that are not snapshots are skipped and leave no slot behind;
						// count advances only for matched entries.
						if (MatchesName( entry, shotName ) == 0)
						{
							index += 1;
							continue;
						}
						BytePointer  guidName = BytePointer.FromString("GUID");
						FindChildReference( entry, guidName, ref guid );
						ref NativeString idSlot = ref ids.Items[ids.Index + (int)(count)];
						idSlot = guid ;
						BytePointer  parentGuidName = BytePointer.FromString("ParentGUID");
						FindChildReference( entry, parentGuidName, ref parentGuid );
						ref NativeString parentIdSlot = ref parentIds.Items[parentIds.Index + (int)(count)];
						parentIdSlot = parentGuid ;
						count += 1;
						index += 1;
					}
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
		// On failure anything already placed in the cache is released.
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
		ReleaseBuilder(Table2.Identity(builder));
		return result;
	}
	
	static public Scanner CreateCursor()  {
		Scanner scanner = new Scanner();
		return scanner;
	}
	
	static public void ResetCursor( Scanner scanner )  {
		scanner.Geometry.Sectors = 0;
		scanner.Geometry.Heads = 0;
		scanner.Geometry.Cylinders = 0;
		scanner.Geometry.SectorSize = 0;
		scanner.ExtentCount = 0;
		VectorSlice extents = VectorSlice.FromValue(null);
		scanner.Extents = extents;
		scanner.Status = 0;
	}
	
	/// <summary>
	/// Each extent set is closed before the array that holds them is freed.
	/// </summary>
	static public void ReleaseCursor( Scanner scanner )  {
		if (VectorSlice.IsNotEqual(scanner.Extents, null))
		{
			for (uint i = 0; i < scanner.ExtentCount; i++)
			{
				CloseExtentSet(Segment4.FromItem(scanner.Extents[(int)i]));
			}
			ReleaseObject( scanner.Extents) ;
		}
		ResetCursor( scanner );
	}
	
	static public int ParseText( Scanner scanner,  BytePointer  path, byte  mode )  {
	    BytePointer  parent = BytePointer.FromValue(null);
		
	    int result = OpenImageChain(scanner, path, mode, parent);
	    return result;
	}
	
	static public void ResetBuilder( Table2 table )  {
		BufferPointer buffer = BufferPointer.FromValue(null);
		table.Buffer = buffer;
		table.Root = null;
	}
	
	/// <summary>
	/// Frees the buffer and the parsed tree, then nulls both, so a second release does nothing.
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
}
}
